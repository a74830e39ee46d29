using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.TimeModels;
using ZalteDor.Services.Interfaces;

namespace ZalteDor.Services.Api.Http
{
    /// <summary>
    /// The worker's days between two dates (both included), as the calendar endpoint gives them.
    /// </summary>
    public class ClockRangeResponse
    {
        public DateTime Initial { get; set; }
        public DateTime Final { get; set; }
        public List<DayModel> Days { get; set; } = new();
    }

    public class TwoWeekAnomaliesResponse : ClockRangeResponse { }

    public class TwoWeekMarksResponse : ClockRangeResponse { }

    public class ExtratoApiResponseModel : TwoWeekMarksResponse { }

    /// <summary>
    /// Range queries for the voice panel. The session names the worker; code is the worker's user
    /// id (the server takes the caller's own id as the caller), cpf is not needed by this server.
    /// </summary>
    public static class GetClockApi
    {
        public static Task<TwoWeekAnomaliesResponse> GetTwoWeekAnomalies(string cpf, string code, DateTime initial, DateTime final) =>
            Get<TwoWeekAnomaliesResponse>(code, initial, final);

        public static Task<TwoWeekMarksResponse> GetTwoWeekMarks(string cpf, string code, DateTime initial, DateTime final) =>
            Get<TwoWeekMarksResponse>(code, initial, final);

        public static Task<ExtratoApiResponseModel> GetFullInformationsDatedClocks(DateTimeOffset start, DateTimeOffset end, string code, string cpf) =>
            Get<ExtratoApiResponseModel>(code, start.Date, end.Date);

        static async Task<T> Get<T>(string code, DateTime initial, DateTime final) where T : ClockRangeResponse, new()
        {
            var request = new CalendarRequest($"{initial:yyyyMMdd}", $"{final:yyyyMMdd}", true) { id_user = code.ToInt() };
            var response = await ServicesHelpers.GetService<INetworkService>().Get<CalendarResponse, CalendarRequest>(request, Endpoints.calendar, true);
            return new T { Initial = initial, Final = final, Days = response?.jornadas?.Select(d => new DayModel(d)).ToList() ?? new() };
        }
    }
}
