/*
 * Fetches, creates and deletes planifications and adds documents to a request. It also picks the
 * active one from a list, filters a list by PlanType, and turns planifications into day-model
 * incidences and PDF day text.
 */
using ZalteDor.Helpers.Enums;
using ZalteDor.Models;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.TimeModels;

namespace ZalteDor.Services.Interfaces;

public interface IPlanificationService
{
    /// <summary>
    /// Both fetch methods take flag filters, so several states or kinds can go in at once, for
    /// example PlanFilterRequest.Managed for accepted, rejected and requested together.
    /// </summary>
    Task<List<Planification>> GetPlanifications(DateTime start, PlanFilterRequest filterRequest, PlanType type, PlanUserType userType, int futureYears, int userId = 0);

    Task<List<Planification>> GetMonthPlanifications(DateTime start, DateTime end, PlanFilterRequest filterRequest, PlanType type, PlanUserType userType, int userId = 0);

    Task<AddPlanificationResponse> CreatePlanification(AddPlanificationRequest request);

    Task<bool> DeletePlanification(Planification planification);

    /// <summary>
    /// Takes a request id along with the original request data and the documents to add.
    /// </summary>
    Task AddPlanificationDocuments(AddPlanificationRequest request, string requestId, List<DocumentModel> documents);

    Planification GetCurrentActivePlanification(List<Planification> planifications);

    /// <summary>
    /// Works on the given day list and returns no value.
    /// </summary>
    void SetApplicationIncidencesToDays(List<Planification> planifications, List<DayModel> days);

    string CreatePlanificationTextDayForPdf(DayModel day, List<Planification> planifications);

    List<Planification> FilterPlanificationByType(List<Planification> list, PlanType type);
}
