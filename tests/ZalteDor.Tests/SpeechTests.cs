// The voice assistant: each job said to the phone's microphone, then the rules the parser rests on.
using System.Globalization;
using System.Net.Http.Json;
using AndroidHost;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalteDor.Helpers;
using ZalteDor.Models.Http.Response;
using ZalteDor.Services.Speech;
using ZalteDor.Services.Speech.Enums;
using ZalteDor.Services.Speech.Extensions;
using ZalteDor.Tests.Harness;

namespace ZalteDor.Tests;

/// <summary>
/// The voice tests speak through the phone's microphone and check both the screen and the server's
/// data. The parser tests call TextAnalyzer directly and set static state first
/// (SpeechService.IsHome, Settings.InputsList, SettingsManager.Workers). They work because the
/// assembly runs tests one at a time.
/// </summary>
public class SpeechTests
{
    /// <summary>Taps the microphone of the page and says the text.</summary>
    static async Task<string> Say(AppSession app, string text)
    {
        // The microphone button can appear only after the page loads. This polls up to 20 times,
        // half a second apart (ten seconds at most), and Tap then fails the test if it is still
        // absent.
        for (int i = 0; i < 20 && app.Screen.Find("Asistente de voz") == 0; i++) await app.Do("wait 0.5");
        await app.Tap("Asistente de voz");
        // Settle lets the tap's work finish before the microphone state is read. If the microphone
        // is not open, the assertion prints the screen.
        app.Screen.Settle();
        Assert.True(Phone.MicrophoneOpen, app.Text);
        return await app.Do("say " + text);
    }

    /// <summary>The marks the server holds for the user today.</summary>
    static async Task<JArray> TodayMarks(AppSession app, string user = "ana")
    {
        string day = DateTime.Today.ToString("yyyyMMdd");
        // A separate login reads today's calendar with inputs = true, so each clock carries its
        // incidence id.
        var calendar = JObject.Parse(await (await app.CallServer(user, "calendar", new { inicio = day, fin = day, inputs = true })).Content.ReadAsStringAsync());
        // A one-day range yields one day, whose movimientos are that day's clocks.
        return (JArray)calendar["jornadas"][0]["movimientos"];
    }

    [Fact]
    public async Task Fast_clock_is_sent_and_Home_refreshes()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn();
        // A fast clock is sent with no confirmation step.
        var screen = await Say(app, "Hacer un fichaje rápido");
        Assert.Contains("Toast: Fichaje realizado correctamente.", screen);
        Assert.Contains("Tú último fichaje", screen);
        // Exactly one clock is stored, with incidence "0".
        Assert.Equal("0", (string)Assert.Single(await TodayMarks(app))["inputs"]["incidencia"]);
    }

    [Fact]
    public async Task Mark_with_an_incidence_is_confirmed_then_sent()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn();
        // The spoken incidence is matched to the input Médico and offered for confirmation.
        var screen = await Say(app, "Registrar fichaje con incidencia médico");
        Assert.Contains("¿Quieres realizar este fichaje?", screen);
        Assert.Contains("Label: Médico", screen);
        // Nothing has reached the server before Fichar is tapped.
        Assert.Empty(await TodayMarks(app));
        screen = await app.Tap("Button \"Fichar\"");
        Assert.Contains("Toast: Fichaje realizado correctamente.", screen);
        Assert.DoesNotContain("¿Quieres realizar este fichaje?", screen);
        // The stored clock carries incidence "1", the id sent for the incidence that was picked.
        Assert.Equal("1", (string)Assert.Single(await TodayMarks(app))["inputs"]["incidencia"]);
    }

    [Fact]
    public async Task Day_panel_shows_shift_clocks_anomalies_and_counters()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn("luis");
        // "ayer" opens the day panel for yesterday. The date heading is written in the phone's
        // installed UI culture, so the expected text is formatted the same way.
        var screen = await Say(app, "ayer");
        Assert.Contains(DateTime.Today.AddDays(-1).ToString("dddd d MMMM yyyy", CultureInfo.InstalledUICulture), screen);
        // Luis's clocks yesterday are at 14:02 and 22:01.
        foreach (var text in new[] { "Tap \"Resultados\"", "Tipo de día", "Label: 14:02", "Label: 22:01", "Label: Tiempo trabajado" })
            Assert.Contains(text, screen);

        // This date falls in the current year, so it may be in the past or the future.
        var march5 = new DateTime(DateTime.Today.Year, 3, 5);
        screen = await Say(app, "Ver el día 5 de marzo");
        Assert.Contains(march5.ToString("dddd d MMMM yyyy", CultureInfo.InstalledUICulture), screen);
        // A weekend day shows Libre and a weekday shows his Tarde shift.
        Assert.Contains(march5.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday ? "Label: Libre" : "Label: Tarde", screen);
        // Luis started seven days ago: a day before that owes nothing.
        if (march5 < DateTime.Today.AddDays(-7)) Assert.DoesNotContain("Sin fichajes", screen);
    }

    [Fact]
    public async Task Anomalies_and_clocks_of_a_part_of_the_day_have_their_panels()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn("luis");
        var screen = await Say(app, "Ver mis anomalías");
        Assert.Contains("Últimas anomalías detectadas (Últimos 7 días)", screen);
        Assert.Contains("Anomalías detectadas:", screen);

        // "de la tarde" limits the panel to afternoon clocks: 14:02 is listed and 22:01 is not.
        screen = await Say(app, "Ver mis fichajes de la tarde");
        Assert.Contains("Fichajes de la tarde (Últimos 7 días)", screen);
        Assert.Contains("Label: 14:02", screen);
        Assert.DoesNotContain("Label: 22:01", screen);
        // The two-week link switches the panel to 14 days, where 22:01 appears.
        screen = await app.Tap("Ver fichajes de las 2 últimas semanas");
        Assert.Contains("Tap \"Últimos 14 días\"", screen);
        Assert.Contains("Label: 22:01", screen);
    }

    [Fact]
    public async Task Navigation_switches_and_logout_by_voice()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn();
        // Each sentence opens its page and back returns to Home, so every sentence is said from
        // Home. "Ver la semana que viene" also lands on ClocksPage.
        foreach (var (sentence, page) in new[] { ("Ver mi calendario", "CalendarPage"), ("Ir a mis registros", "ClocksPage"), ("Ver la semana que viene", "ClocksPage"),
                                                 ("Ver mis documentos", "DocumentsPage"), ("Ver mi tarjeta virtual", "VirtualCardPage") })
        {
            Assert.StartsWith($"== {page}", await Say(app, sentence));
            Assert.StartsWith("== HomePage", await app.Do("back"));
        }

        // The first request asks for a fingerprint, which "accept" grants. Saying the sentence
        // again then reports the new state in a toast, and the same holds for turning it off.
        Assert.Contains("Fingerprint", await Say(app, "Activar biometría"));
        await app.Tap("accept");
        Assert.Contains("Toast: Biometría activada.", await Say(app, "Activar biometría"));
        await Say(app, "Desactivar biometría");
        await app.Tap("accept");
        Assert.Contains("Toast: Biometría desactivada.", await Say(app, "Desactivar biometría"));

        Assert.StartsWith("== LoginPage", await Say(app, "Cerrar sesión"));
    }

    [Fact]
    public async Task Linked_manager_goes_to_the_team_and_opens_a_worker_by_name()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn("elena");
        // Before the manager account is linked, this sentence opens the team login page.
        Assert.StartsWith("== MyTeamLoginPage", await Say(app, "ir a mi equipo"));
        await app.Type("User", "elena");
        await app.Type("Password", "elena1234");
        await app.Tap("Button \"Continuar\"");
        Assert.StartsWith("== HomePage", app.Text);

        Assert.StartsWith("== MyTeamHomePage", await Say(app, "ir a mi equipo"));
        // No worker's panel is open yet, so no close button "×" shows.
        Assert.DoesNotContain("Tap \"×\"", app.Text);
        // "ver a Luis" opens his panel on the team home. His name is followed by a numbered "×"
        // close button and his day type.
        Assert.Matches("Tap \"Martín, Luis\"\n\\[\\d+\\] Tap \"×\"\nLabel: Tipo de día", await Say(app, "ver a Luis"));
    }

    [Fact]
    public async Task A_sentence_not_understood_opens_the_typed_command()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn();
        // "Quiero fichar" matches no known sentence, so a box for a typed command appears. The
        // typed text then opens the calendar just as the spoken sentence would.
        var screen = await Say(app, "Quiero fichar");
        Assert.Contains("No se ha reconocido el comando.", screen);
        Assert.Contains("Escribe un comando:", screen);
        await app.Type("Editor", "ver mi calendario");
        Assert.StartsWith("== CalendarPage", await app.Tap("Continuar"));
    }

    [Fact]
    public async Task Hearing_nothing_or_stopping_says_so_and_runs_no_earlier_command()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn();
        // Empty speech shows the toast and clears the "Escuchando..." indicator.
        var screen = await Say(app, "");
        Assert.Contains("Toast: No se ha podido reconocer lo que has dicho.", screen);
        Assert.DoesNotContain("Escuchando...", screen);

        await Say(app, "Ver mis anomalías");
        // Opens the anomalies panel and then closes it by tapping its heading.
        await app.Tap("Últimas anomalías detectadas");
        await app.Tap("Asistente de voz");
        // Stopping without speech must not rerun the earlier sentence, so the panel stays closed
        // and the microphone ends closed.
        screen = await app.Tap("Finalizar Grabación");
        Assert.Contains("Toast: No se ha podido reconocer lo que has dicho.", screen);
        Assert.DoesNotContain("Últimas anomalías detectadas", screen);
        Assert.False(Phone.MicrophoneOpen);
    }

    /// <summary>
    /// Builds a Sentence from the text's tokens without the phone or a screen.
    /// </summary>
    static ZalteDor.Services.Speech.Models.Sentence Parse(string text) => TextAnalyzer.CreateSentence(TextAnalyzer.TokenizeString(text));

    [Theory]
    [InlineData("Hacer un fichaje rápido", SentenceType.Create_FastClockIn)]
    [InlineData("Hacer un fichaje", SentenceType.Create_ClockIn)]
    [InlineData("Registrar fichaje con incidencia visita a cliente", SentenceType.Create_SpecificClockIn)]
    [InlineData("Ver mis fichajes de la mañana", SentenceType.Show_ClockIns_Morning)]
    [InlineData("¿Ver el día 5 de marzo?", SentenceType.Show_SpecificDay)]
    [InlineData("Ver marzo", SentenceType.Show_SpecificMonth)]
    [InlineData("Ver la semana pasada", SentenceType.Show_PreviousWeek)]
    [InlineData("Pedir vacaciones", SentenceType.Create_Planification)]
    [InlineData("Activar fichaje", SentenceType.Undefinied)]
    public void Sentences_are_understood(string text, SentenceType expected)
    {
        // IsHome = true parses sentences as from the worker's Home. InputsList supplies the
        // incidence names the parser matches, so "visita a cliente" yields a specific clock and
        // "Activar fichaje" yields Undefinied.
        SpeechService.IsHome = true;
        Settings.InputsList = new() { new() { id = "0", texto = "Normal" }, new() { id = "6", texto = "Visita a cliente" } };
        Assert.Equal(expected, Parse(text).SentenceType);
    }

    [Fact]
    public void Dates_months_and_numbers_are_read_from_words()
    {
        SpeechService.IsHome = true;
        // Word numbers and a numeric year combine into 21 March 2025.
        var day = Parse("ver el día veintiuno de marzo de 2025").SubSentence;
        Assert.Equal(new DateTime(2025, 3, 21), day.GetDate());
        // With no year, the current year is used.
        Assert.Equal(new DateTime(DateTime.Today.Year, 12, 31), Parse("31 diciembre").SubSentence.GetDate());
        Assert.Equal(SeeDaySubSentenceType.Tomorrow, Parse("ver el día de mañana").SubSentence.DaySubSentenceType);
        Assert.Equal(SeeDaySubSentenceType.LastDayOfMonth, Parse("ver el último día").SubSentence.DaySubSentenceType);
        // A month without a day leaves the sub-sentence invalid.
        Assert.False(Parse("ver el día de marzo").SubSentence.IsValid);
        Assert.Equal(12, SpeechService.GetMonthNumber(Parse("ver diciembre").Subject));
        // A word that is not a number, such as "mes", reads as 0.
        Assert.Equal(new[] { 5, 30, 0 }, new[] { "cinco", "treinta", "mes" }.Select(w => w.ToSpanishNumber()));
        // A trailing comma stops the text counting as a year.
        Assert.False("2025,".IsYear());
    }

    [Fact]
    public void Team_names_are_matched_by_their_comma_separated_parts()
    {
        // IsHome = false parses as on the team side, where worker names are matched. The last line
        // sets it back to true.
        SpeechService.IsHome = false;
        SettingsManager.Workers = new() { new() { Id = 1, Name = "García, Ana" }, new() { Id = 2, Name = "Martín, Luis" }, new() { Id = 3, Name = "López, Marta" } };
        // "Ana García" matches "García, Ana" with its comma-separated parts in either order.
        var one = Parse("ver a Ana García");
        Assert.Equal(SentenceType.Show_Specific_Worker, one.SentenceType);
        Assert.Equal(1, one.SubSentence.WorkerModel.Id);
        Assert.Equal(new[] { 2, 3 }, Parse("ver trabajadores luis y marta").SubSentence.WorkerModels.Select(w => w.Id));
        // A name matching no worker leaves the sentence Undefinied.
        Assert.Equal(SentenceType.Undefinied, Parse("ver a Juan").SentenceType);
        SpeechService.IsHome = true;
    }
}
