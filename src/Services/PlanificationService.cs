/*
 * Fetches, creates and deletes planification requests, and attaches documents to them, through
 * INetworkService; it also derives display state from the fetched list. The two fetch methods
 * build a PlanificationFilter from status and user flags, send a date-ranged request, narrow the
 * result by PlanType and then run SetPlanificationType. That step fills NumberDays, DayType and
 * HourType, which GetCurrentActivePlanification, SetApplicationIncidencesToDays,
 * CreatePlanificationTextDayForPdf and IsPlanificationDay branch on, so these expect lists that
 * went through it. Failures on the create, delete and attach paths are shown with
 * BaseContentPage.ShowMessage, while fetch failures are rethrown.
 */
using ZalteDor.Helpers.Enums;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Helpers.Extensions.ClassExtensions;
using ZalteDor.Models;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.TimeModels;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Services;
using ZalteDor.Services.Interfaces;
using System.Diagnostics;

namespace ZalteDor.Services
{
    public class PlanificationService : IPlanificationService
    {
        /// <summary>
        /// Every request in this class goes through this injected service's generic Get, typed by
        /// response and request.
        /// </summary>
        private readonly INetworkService networkService;

        public PlanificationService(INetworkService networkService)
        {
            this.networkService = networkService;
        }

        /// <summary>
        /// The range end is start plus futureYears calendar years, so a start on 1 March with
        /// futureYears 2 ends on 1 March two years later.
        /// </summary>
        public async Task<List<Planification>> GetPlanifications(DateTime start, PlanFilterRequest filterRequest, PlanType type, PlanUserType userType, int futureYears,int userId=0)
        {
            try {
                var filter = CreatePlanificationFilter(filterRequest, userType);
                var end = start.AddYears(futureYears);
                var request = new PlanificationRequest(start, end, filter);
                // Only a positive userId is sent; the default 0 or any negative value leaves
                // id_user untouched.
                if (userId > 0) {
                    request.id_user = userId.ToString();
                }
                // A null response or null request list becomes an empty list.
                var response = await networkService.Get<PlanificationResponse, PlanificationRequest>(request, Helpers.Enums.Endpoints.requests);
				List<Planification>? requests = response?.request?.ToList() ?? [];
				var filteredList = FilterPlanificationByType(requests, type);
                // SetPlanificationType sets NumberDays, DayType and HourType on each item and
                // returns that same item, so the list holds the same objects with those fields
                // set.
                return filteredList.Select(SetPlanificationType).ToList();
            }
            catch (Exception ex) {
                // The message only goes to debug output; the exception is rethrown unchanged so
                // the caller still sees the failure.
                Debug.WriteLine(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Same pipeline as GetPlanifications, except that the caller gives the end date directly
        /// instead of a year count.
        /// </summary>
        public async Task<List<Planification>> GetMonthPlanifications(DateTime start, DateTime end, PlanFilterRequest filterRequest, PlanType type, PlanUserType userType,int userId=0)
        {
            try
            {
                var filter = CreatePlanificationFilter(filterRequest, userType);
                var request = new PlanificationRequest(start, end, filter);
                if (userId > 0) {
                    request.id_user = userId.ToString();
                }
				var response = await networkService.Get<PlanificationResponse, PlanificationRequest>(request, Helpers.Enums.Endpoints.requests);
				List<Planification>? requests = response?.request?.ToList() ?? [];
				var filteredList = FilterPlanificationByType(requests, type);
                return filteredList.Select(SetPlanificationType).ToList();
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// A null response is shown with the generic error and replaced by a failed
        /// AddPlanificationResponse, so the caller gets a non-null result. A response whose result
        /// is false shows its own message when it has one and is returned as is.
        /// </summary>
        public async Task<AddPlanificationResponse?> CreatePlanification(AddPlanificationRequest request)
        {
            var response = await networkService.Get<AddPlanificationResponse, AddPlanificationRequest>(request, Endpoints.requestChange);
            if (response is null)
            {
                BaseContentPage.ShowMessage(ServicesText.PlanificationService_SendPlanificationError);
                return new AddPlanificationResponse(false);
            }
            else if (!response.result)
            {
                BaseContentPage.ShowMessage(string.IsNullOrEmpty(response.message) ? ServicesText.PlanificationService_SendPlanificationError : response.message);
            }
            return response;
        }

        public async Task<bool> DeletePlanification(Planification planification)
        {
            // Deletion uses the same requestChange endpoint as creation, with accion "E" and the
            // planification's id, tipo, dia and dias copied into the Petition.
            var request = new DeletePlanificationRequest
            {
                accion = "E",
                content = new Petition
                {
                    id = planification.id,
                    tipo = planification.tipo,
                    dia = planification.dia,
                    dias = planification.dias
                }
            };
            var response = await networkService.Get<DeletePlanificationResponse, DeletePlanificationRequest>(request, Endpoints.requestChange);
            if (response is null || !response.result)
            {
                // A null response, or a null msg, falls back to the generic error text.
                BaseContentPage.ShowMessage(response?.msg ?? ServicesText.PlanificationService_SendPlanificationError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each document goes up as its own base64 request tied to requestId, with tipo taken from
        /// the original add request. A failed or throwing upload is shown to the user and the loop
        /// moves on, so one bad document does not stop the rest, and nothing is reported back to
        /// the caller.
        /// </summary>
        public async Task AddPlanificationDocuments(AddPlanificationRequest request, string requestId, List<DocumentModel> documents)
        {
            foreach (var document in documents)
            {
                try
                {
                    var postDocumentRequest = new PostDocumentRequest
                    {
                        id = requestId,
                        tipo = request.content.tipo,
                        adjunto = Convert.ToBase64String(document.Data),
                        fichero = document.Name
                    };
                    var postDocumentResponse = await networkService.Get<PostDocumentResponse, PostDocumentRequest>(postDocumentRequest, Endpoints.attach);
                    if (postDocumentResponse is null)
                    {
                        BaseContentPage.ShowMessage(ServicesText.PlanificationService_SendDocumentError + "  " + document.Name);
                        continue;
                    }
                    else if (!postDocumentResponse.result)
                    {
                        BaseContentPage.ShowMessage(string.IsNullOrEmpty(postDocumentResponse.message) ? ServicesText.PlanificationService_SendDocumentError + "  " + document.Name : postDocumentResponse.message);
                        continue;
                    }
                    // The 100 ms pause runs only after a successful upload, before the next
                    // document is sent.
                    await Task.Delay(100);
                }
                catch (Exception ex)
                {
                    BaseContentPage.ShowMessage(ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns the first planification that covers the current moment, marking it current and
        /// setting its incidence name, colour and description, so list order decides the winner
        /// when several overlap. An all-day item matches by date. Any other item matches only when
        /// horas is set, today is inside one of its dias ranges and now is inside one of its hour
        /// ranges.
        /// </summary>
        public Planification? GetCurrentActivePlanification(List<Planification> planifications)
        {
            foreach (var planification in planifications)
            {
                if (planification.DayType is PlanDayType.AllDay && IsPlanificationDay(DateTime.Now, planification))
                {
                    planification.IsCurrentPlanification = true;
                    planification.IncidenceColor = planification.ToInputColor();
                    planification.IncidenceName = planification.ToInputName();
                    planification.IncidenceDescription = "Todo el dia";
                    return planification;
                }
                else
                {
                    var now = DateTime.Now;
                    if (planification.horas != null)
                    {
                        // This is a date-only test with inclusive bounds; the hour check below
                        // compares full timestamps against now.
                        if (planification.dias.Exists(day => now.Date >= day.ToStartDate().Date && now.Date <= day.ToEndDate().Date))
                        {
                            foreach (var hour in planification.horas)
                            {
                                var startDate = hour.ToStartHour();
                                var endDate = hour.ToEndHour();
                                if (now >= startDate && now <= endDate)
                                {
                                    planification.IsCurrentPlanification = true;
                                    planification.IncidenceName = hour.ToIncidenceName();
                                    planification.IncidenceColor = hour.ToIncidenceColor();
                                    planification.IncidenceDescription = hour.DisplayHourRange();
                                    return planification;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes colour and text onto each day's Shift for every planification that touches it.
        /// The loop does not stop on a match, so a later planification overwrites an earlier one on
        /// the same day. Hour-based items are applied only to today's entry, and only while now is
        /// inside one of their hour ranges.
        /// </summary>
        public void SetApplicationIncidencesToDays(List<Planification> planifications, List<DayModel> days)
        {
            foreach (var day in days)
            {
                foreach (var planification in planifications)
                {
                    if (planification.DayType is PlanDayType.AllDay && IsPlanificationDay(day.DateTime, planification))
                    {
                        day.Shift.color = planification.incidencia.ToIdColor();
                        day.Shift.texto = planification.ToInputName();
                    }
                    else
                    {
                        var now = DateTime.Now;
                        if (planification.horas != null)
                        {
                            // Hour ranges are tested against the current clock, so only the day
                            // matching today can receive them.
                            if (day.DateTime.Date == now.Date)
                            {
                                if (planification.dias.Exists(day => now.Date >= day.ToStartDate().Date && now.Date <= day.ToEndDate().Date))
                                {
                                    foreach (var hour in planification.horas)
                                    {
                                        var startDate = hour.ToStartHour();
                                        var endDate = hour.ToEndHour();
                                        if (now >= startDate && now <= endDate)
                                        {
                                            day.Shift.texto = hour.ToIncidenceName();
                                            day.Shift.color = hour.ToShiftIntColor();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one day's PDF text by appending lines for each matching planification. All-day
        /// items give a single AllDay line, single-hour items give the hora value, and multi-hour
        /// items add a heading followed by one line per horas entry. An empty string means nothing
        /// applies to the day.
        /// </summary>
        public string CreatePlanificationTextDayForPdf(DayModel day, List<Planification> planifications)
        {
            var text = string.Empty;
            foreach (var planification in planifications)
            {
                if (planification.NumberDays == PlanDayDuration.OneDay)
                {
                    if (day.DateTime.Date == planification.ToDayDate())
                    {
                        if (planification.DayType == PlanDayType.NotAllDay)
                        {
                            if (planification.HourType == PlanHourType.MoreHours)
                            {
                                // One-day items label each hour line with the planification's
                                // name, whereas the multi-day branch below uses each hour's own
                                // incidence name.
                                text += "\n" + PdfText.Planifications_Description + "\n\n";
                                foreach (var hour in planification.horas)
                                {
                                    text += hour.DisplayHourRange() + "\t" + planification.ToInputName() + "\n";
                                }
                            }
                            else
                            {
                                text += $"{PdfText.ClockIn_Description}  {planification.hora}\t{planification.ToInputName()} ({PdfText.Solicitation__Description})\n";
                            }
                        }
                        else
                        {
                            text += PdfText.AllDay_Description + "\t" + planification.ToInputName() + "\n";
                        }
                    }
                }
                else
                {
                    // Every dias range that contains the day appends its text, so overlapping
                    // ranges repeat the same lines.
                    foreach (var dayRange in planification.dias)
                    {
                        var start = dayRange.ToStartDate();
                        var end = dayRange.ToEndDate();
                        if (day.DateTime.Date >= start.Date && day.DateTime.Date <= end.Date)
                        {
                            if (planification.DayType == PlanDayType.NotAllDay)
                            {
                                if (planification.HourType == PlanHourType.MoreHours)
                                {
                                    text += "\n" + PdfText.Planifications_Description + "\n\n";
                                    foreach (var hour in planification.horas)
                                    {
                                        text += hour.DisplayHourRange() + "\t" + hour.ToIncidenceName() + "\n";
                                    }
                                }
                                else
                                {
                                    text += $"{planification.hora}\t{planification.ToInputName()} ({PdfText.Solicitation__Description})\n";
                                }
                            }
                            else
                            {
                                text += PdfText.AllDay_Description + ": " + planification.ToInputName() + "\n";
                            }
                        }
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// The tipo codes D, H, J and M are matched against the four PlanType flags; an item whose
        /// tipo matches no requested flag is dropped.
        /// </summary>
        public List<Planification> FilterPlanificationByType(List<Planification>? list, PlanType type)
        {
            if (type is PlanType.All)
            {
                // When every kind is requested the list is returned as is, so a null list comes
                // back as null instead of an empty list.
                return list;
            }
            // Flags combine, so Days | Hours keeps both "D" and "H" requests; a null list with any
            // other filter throws here.
            return list.Where(plan =>
                (type.HasFlag(PlanType.Days) && plan.tipo == "D") ||
                (type.HasFlag(PlanType.Hours) && plan.tipo == "H") ||
                (type.HasFlag(PlanType.DayChange) && plan.tipo == "J") ||
                (type.HasFlag(PlanType.Clocks) && plan.tipo == "M")).ToList();
        }

        /// <summary>
        /// When statusType has the All flag, all three status booleans are set. Otherwise each
        /// boolean mirrors its own flag, so a value with none of them asks for no status. isManager
        /// comes from the Manager bit of userType in both cases.
        /// </summary>
        private static PlanificationFilter CreatePlanificationFilter(PlanFilterRequest statusType, PlanUserType userType)
        {
            var filter = new PlanificationFilter
            {
                isManager = userType.HasFlag(PlanUserType.Manager)
            };
            if (statusType.HasFlag(PlanFilterRequest.All))
            {
                filter.accepted = true;
                filter.requested = true;
                filter.rejected = true;
                return filter;
            }
            filter.accepted = statusType.HasFlag(PlanFilterRequest.Accepted);
            filter.rejected = statusType.HasFlag(PlanFilterRequest.Rejected);
            filter.requested = statusType.HasFlag(PlanFilterRequest.Requested);
            return filter;
        }

        /// <summary>
        /// Classifies an item by which fields the server filled. If dia is set it is one day,
        /// otherwise several. If neither hora nor horas is set it is all-day. If horas is present
        /// it has several hour ranges. Example: dia set, hora set and horas null gives OneDay,
        /// NotAllDay and OneHour.
        /// </summary>
        private Planification SetPlanificationType(Planification planification)
        {
            planification.NumberDays = string.IsNullOrEmpty(planification.dia) ? PlanDayDuration.MoreDay : PlanDayDuration.OneDay;
            planification.DayType = string.IsNullOrEmpty(planification.hora) && planification.horas == null ? PlanDayType.AllDay : PlanDayType.NotAllDay;
            planification.HourType = planification.horas == null ? PlanHourType.OneHour : PlanHourType.MoreHours;
            return planification;
        }

        /// <summary>
        /// A date-only test. A one-day item must equal ToDayDate, and a multi-day item must fall
        /// inside any dias range, bounds included. Any other NumberDays value returns false.
        /// </summary>
        private static bool IsPlanificationDay(DateTime date, Planification planification)
        {
            switch (planification.NumberDays)
            {
                case PlanDayDuration.OneDay:
                    {
                        return date.Date == planification.ToDayDate();
                    }
                case PlanDayDuration.MoreDay:
                    {
                        foreach (var day in planification.dias)
                        {
                            var start = day.ToStartDate();
                            var end = day.ToEndDate();
                            if (date.Date >= start.Date && date.Date <= end.Date)
                            {
                                return true;
                            }
                        }
                        break;
                    }
            }
            return false;
        }
    }
}
