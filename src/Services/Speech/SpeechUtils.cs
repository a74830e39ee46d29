/*
 * Lists the commands the voice panel offers as tiles and opens that panel on a range of the
 * worker's days. Each tile wraps an async action in a Command<View>. The command first walks up
 * from the tapped view and closes the enclosing SpeechBorderView when asked, then runs the action,
 * and shows any exception as a message. "Say" tiles replay a fixed Spanish sentence through
 * TextAnalyzer and SpeechService.ExecuteAction, the same route a spoken sentence takes.
 * ServicesUtils loads the worker from LocalDB, fetches the days through GetClockApi, stores them
 * in SpeechBorderView.CurrentRange and only then opens the current page's speech view.
 */
using ZalteDor.Helpers;
using ZalteDor.Interfaces;
using ZalteDor.Models.UIModels;
using ZalteDor.Pages.ContentViews.BorderViews;
using ZalteDor.Pages.Views.RequestsPages;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Resources.Texts.Services;
using ZalteDor.Services.Api.Http;
using ZalteDor.Services.Download;
using System.Runtime.InteropServices;
using Kind = ZalteDor.Services.Speech.Enums.SpeechAction;

namespace ZalteDor.Services.Speech;

/// <summary>
/// Only some of these values get a tile in SpeechActions.
/// </summary>
public enum SpeechActionsEnum
{
    OpenPrevHomePage, OpenNextHomePage, OpenCalendar, OpenClocks, ScrollDown, ScrollUp, SelectOption, ReadTable, ScrollDownText,
    ScrollUpText, OpenInformativeSection, OpenAgreementSection, CaptureScreen, RestartPage, CloseApp, CancelAction, Restart,
    RecordClock, RecordNewAbsenceClock, DeleteRecord, ViewDaysRecords, ViewThePastWeek, ViewTwoWeeksAnomalies,
    ViewLastMonthAnomalies, ViewTwoWeeksMarks, ViewLastMonthMarks, GoToSettings, Logout
}

public static class PlatformUtils
{
    /// <summary>The architecture the app was made on; phones run Arm64.</summary>
    public const string ProjectCreatorArchitecture = nameof(Architecture.X64);

    public static string GetCurrentArchitecture() => RuntimeInformation.ProcessArchitecture.ToString();
}

/// <summary>
/// The tiles of the voice panel: what this app can do, most of them as the sentence that does it.
/// A tile's command gets the tapped element, so it can close the panel it sits in first.
/// </summary>
public static class SpeechUtils
{
    /// <summary>
    /// Built once, when the type is first used. The list order is the tile order.
    /// </summary>
    public static IEnumerable<SpeechAction> SpeechActions { get; } = new List<SpeechAction>
    {
        Tile(SpeechActionsEnum.RecordNewAbsenceClock, RequestsText.NewPlanification, () => Shell.Current.Navigation.PushAsync(new AddRequestPage())),
        Tile(SpeechActionsEnum.RecordClock, RequestsText.AddClocking, () => Shell.Current.Navigation.PushAsync(new AddClockInPage())),
        Say(SpeechActionsEnum.ViewDaysRecords, "Ver mis fichajes"),
        Say(SpeechActionsEnum.ViewThePastWeek, "Ver la semana pasada"),
        Say(SpeechActionsEnum.OpenClocks, "Ir a mis registros"),
        Say(SpeechActionsEnum.OpenCalendar, "Ver mi calendario"),
        Tile(SpeechActionsEnum.ViewTwoWeeksAnomalies, ServicesText.ViewAnomaliesLast2Weeks, () => ServicesUtils.ShowLastDays(true, 14), false),
        Tile(SpeechActionsEnum.ViewLastMonthAnomalies, ServicesText.ViewAnomaliesLastMonth, () => ServicesUtils.ShowLastDays(true, 30), false),
        Tile(SpeechActionsEnum.ViewTwoWeeksMarks, ServicesText.ViewMarksLast2Weeks, () => ServicesUtils.ShowLastDays(false, 14), false),
        Tile(SpeechActionsEnum.ViewLastMonthMarks, ServicesText.ViewMarksLastMonth, () => ServicesUtils.ShowLastDays(false, 30), false),
        Tile(SpeechActionsEnum.GoToSettings, HomeText.Page_Settings, () => { (Shell.Current as ITabBarView)?.NavigateToSettingsPage(); return Task.CompletedTask; }),
        Say(SpeechActionsEnum.Logout, "Cerrar sesión"),
        Tile(SpeechActionsEnum.CancelAction, "Cancelar", () => Task.CompletedTask),
        Tile(SpeechActionsEnum.CloseApp, LoginText.Exit, () => { Application.Current?.Quit(); return Task.CompletedTask; })
    };

    /// <summary>
    /// Runs the sentence as if it had been spoken. For example, "Ver mi calendario" is tokenized,
    /// turned into a sentence and executed.
    /// </summary>
    static SpeechAction Say(SpeechActionsEnum type, string sentence) =>
        Tile(type, sentence, () => SpeechService.ExecuteAction(TextAnalyzer.CreateSentence(TextAnalyzer.TokenizeString(sentence))));

    /// <summary>
    /// Name is the text shown on the tile. Tiles close their panel by default.
    /// </summary>
    static SpeechAction Tile(SpeechActionsEnum type, string name, Func<Task> run, bool closePanel = true) => new()
    {
        Type = type,
        Name = name,
        Action = new Command<View>(async view =>
        {
            // Covers both the closing and the run. An exception would otherwise escape the async
            // lambda, which the Command runs without awaiting.
            try
            {
                // Closes only the nearest SpeechBorderView above the tapped view. If there is
                // none, nothing is closed and the action still runs. Closing is awaited before the
                // action, so navigation starts with the panel gone.
                if (closePanel)
                    for (Element element = view; element != null; element = element.Parent)
                        if (element is SpeechBorderView panel) { await panel.CloseSpeechView(); break; }
                await run();
            }
            catch (Exception ex)
            {
                // The message is the exception's own text.
                Pages.Views.Base.BaseContentPage.ShowMessage(ex.Message);
            }
        })
    };
}

/// <summary>Opens the voice panel of the current page on a range of days.</summary>
public static class ServicesUtils
{
    public static Task ShowAnomaliesPage(TwoWeekAnomaliesResponse anomalies) => Show(anomalies, Kind.Show_Anomalies);

    public static Task ShowMarksPage(TwoWeekMarksResponse marks) => Show(marks, Kind.Show_Clocks);

    /// <summary>
    /// ExtratoApiResponseModel derives from TwoWeekMarksResponse, so it opens as marks. The task is
    /// discarded, and this method returns before the panel opens.
    /// </summary>
    public static void ReceiveExtratoResponseData(ExtratoApiResponseModel clocks) => _ = ShowMarksPage(clocks);

    public static async Task ShowLastDays(bool anomalies, int days) =>
        await Show(await LoadLastDays(anomalies, days), anomalies ? Kind.Show_Anomalies : Kind.Show_Clocks);

    /// <summary>The worker's last days up to today: anomalies or marks.</summary>
    public static async Task<ClockRangeResponse> LoadLastDays(bool anomalies, int days)
    {
        var employee = await LocalDB.GetEmployeeAsync();
        // Both ends are included. For example, days = 14 on the 20th asks for the 6th through the
        // 20th, which is 15 calendar days.
        DateTime today = DateTime.Today, initial = today.AddDays(-days);
        return anomalies
            ? await GetClockApi.GetTwoWeekAnomalies(employee.Cpf, employee.Code, initial, today)
            : await GetClockApi.GetTwoWeekMarks(employee.Cpf, employee.Code, initial, today);
    }

    /// <summary>
    /// Both entry points end here, with Kind choosing between the anomalies view and the clocks
    /// view.
    /// </summary>
    static Task Show(ClockRangeResponse days, Kind kind)
    {
        // A static slot: the range is stored before the view is opened, and each Show replaces the
        // previous one.
        SpeechBorderView.CurrentRange = days;
        return Settings.BasePage.OpenSpeechView(kind);
    }
}
