// Calendar, PDF reports and requests: the jobs on the phone as the seed worker, then the rules they rest on.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using AndroidHost;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.Advanced;
using PdfSharpCore.Pdf.IO;
using Xunit;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Models;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.TimeModels;
using ZalteDor.Pages.ViewModels.Requests;
using ZalteDor.Services;
using ZalteDor.Services.Interfaces;
using ZalteDor.Tests.Harness;

namespace ZalteDor.Tests;

/// <summary>
/// Tests drive the app through AppSession and also talk to the server directly through Call, to set
/// up data or to check what the app sent.
/// </summary>
public class CalendarTests
{
    /// <summary>
    /// Read once for the class, so all tests and helpers compare against the same date.
    /// </summary>
    static readonly DateTime Today = DateTime.Today;

    [Fact]
    public async Task Month_calendar_shows_accepted_absences_a_days_details_and_other_months()
    {
        await using var app = await AppSession.StartAsync();
        // Ana asks for today off with incidence 1 and elena accepts it with accion "A"; the test
        // expects Home to show it as Médico for the whole day.
        var id = await Ask(app, new { tipo = "D", incidencia = "1", dias = new[] { Span(Today, Today) } });
        await Call(app, "elena", "requestChange", new { accion = "A", content = new { id } });
        await Home(app);
        Assert.Contains("Label: Médico\nLabel: Todo el dia", app.Text);

        var screen = await app.Tap("Calendario");
        Assert.StartsWith("== CalendarPage", screen);
        Assert.Contains("Label: Médico", screen);
        // Day turns the day of the month into the cell number the "tap" command takes.
        screen = await app.Do($"tap {Day(screen, Today.Day)}");
        foreach (var text in new[] { "Label: Tipo de día", "Label: Médico", "Label: Detalles", "Label: Saldo diario" })
            Assert.Contains(text, screen);

        await app.Tap($" {Today.Day}\"");
        // Index 0 of the month picker is January; in January the test takes 1 (February) instead,
        // so the month picked is never the current one and today's absence must not show there.
        // Run in January, the expected cell count is DaysInMonth(year, 2).
        int month = Today.Month == 1 ? 1 : 0;
        screen = await app.Pick("Picker \"Mes\"", $"{month}");
        Assert.Contains($"Picker \"Mes\" = \"{(month == 0 ? "Enero" : "Febrero")}\"", screen);
        Assert.Equal(DateTime.DaysInMonth(Today.Year, month + 1), Days(screen).Count);
        Assert.DoesNotContain("Label: Médico", screen);
    }

    [Fact]
    public async Task A_month_asked_for_by_voice_after_a_remembered_login_is_the_month_shown()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn(remember: true);
        await app.BootAsync();
        // The voice button can come late after the reboot, so up to five 1 s waits are given.
        for (int i = 0; i < 5 && app.Screen.Find("Asistente de voz") == 0; i++) await app.Do("wait 1");
        // February (March in February): its length differs from the current month's, which the start keeps.
        int month = Today.Month == 2 ? 3 : 2;
        await app.Tap("Asistente de voz");
        // The spoken phrase is "ver" and the Spanish month name, such as "ver febrero".
        var screen = await app.Do($"say ver {CultureInfo.GetCultureInfo("es-ES").DateTimeFormat.GetMonthName(month)}");
        Assert.Equal(DateTime.DaysInMonth(Today.Year, month), Days(screen).Count);
    }

    [Fact]
    public async Task A_day_opens_under_both_filters_only_when_it_matches_both()
    {
        await using var app = await AppSession.StartAsync();
        // Ana clocks in today with incidence 2 straight to the server; the calendar is then
        // filtered on incidence 3, so today must not open its details.
        await Call(app, "ana", "mark", new { hora = $"{Today:yyyyMMddHHmmss}", sentido = "In", geo = "", inputs = new { incidencia = "2" } });
        await Home(app);
        await app.Tap("Calendario");
        await app.Pick("Picker \"Incidencia\"", "3");
        var screen = await app.Pick("Picker \"Tipo de día\"", "4");
        Assert.Contains("Picker \"Tipo de día\" = \"Tarde\"", screen);
        Assert.DoesNotContain("Label: Detalles", await app.Do($"tap {Day(screen, Today.Day)}"));
    }

    [Fact]
    public async Task A_remembered_login_opens_a_day_of_the_month_it_loaded_before_the_day_types()
    {
        await using var app = await AppSession.StartAsync();
        await Home(app, remember: true);
        // BootAsync restarts the app with the remembered login, and the day tapped must still open
        // its details.
        await app.BootAsync();
        var screen = await app.Tap("Calendario");
        Assert.Contains("Label: Detalles", await app.Do($"tap {Day(screen, Today.Day)}"));
    }

    [Fact]
    public async Task Year_calendar_lists_twelve_months_that_expand()
    {
        await using var app = await AppSession.StartAsync();
        await Home(app);
        await app.Tap("Calendario");
        var screen = await app.Tap("FirstButton");
        Assert.StartsWith("== CalendarPageYear", screen);
        // Month names come from MonthModel itself, so the test follows whatever naming it uses.
        var names = Enumerable.Range(1, 12).Select(m => new MonthModel(m, Today.Year, []).Name).ToList();
        Assert.All(names, name => Assert.Contains($"Tap \"{name}\"", screen));
        // No "31" may show while the months are collapsed; expanding March must show 31 between
        // its name and April's.
        Assert.DoesNotContain("Label: 31", screen);

        screen = await app.Tap(names[2]);
        Assert.Contains("Label: 31", screen[screen.IndexOf(names[2])..screen.IndexOf(names[3])]);
    }

    [Fact]
    public async Task Month_and_year_reports_hold_the_days_and_the_totals()
    {
        await using var app = await AppSession.StartAsync();
        // A worked day short of (or over) its shift gives a balance of minutes only, the sign case the totals must keep.
        var day = Enumerable.Range(1, 6).Select(i => Today.AddDays(-i)).FirstOrDefault(d => d.Month == Today.Month && d.DayOfWeek is >= DayOfWeek.Monday and <= DayOfWeek.Friday);
        if (day != default)
            foreach (var (hour, way) in new[] { ("080000", "In"), ("153000", "Out") })
                await Call(app, "ana", "mark", new { hora = $"{day:yyyyMMdd}{hour}", sentido = way, inputs = new { incidencia = "0" }, geo = "" });
        // Ana started seven days ago: the totals count her days from then on only.
        int[] totals = new int[3];
        // Walks every day of the current month, future days included, skips those before Today
        // minus 7, and sums each day's theoretical, productive and balance minutes as the server
        // reports them.
        for (var d = new DateTime(Today.Year, Today.Month, 1); d.Month == Today.Month; d = d.AddDays(1))
        {
            if (d < Today.AddDays(-7)) continue;
            var values = (JArray)(await Call(app, "ana", "values", new { fecha = $"{d:yyyyMMdd}", um = false }))["valores"];
            // First throws when the server's list lacks the id, failing the test.
            string Value(string id) => (string)values.First(v => (string)v["id"] == id)["valor"];
            totals[0] += Minutes(Value("S.Min.Jornada_teorica"));
            totals[1] += Minutes(Value("S.Min.Productivas"));
            totals[2] += Minutes(Value("A.Available.Saldo_Diario"));
        }
        await Home(app);
        await app.Tap("Calendario");

        // SecondButton on the calendar opens the month report; its file name is the month name in
        // the current culture, the year and "-Report.pdf".
        var text = PdfText(await app.Tap("SecondButton"), $"{Today:MMMM-yyyy}-Report.pdf");
        for (var d = 1; d <= DateTime.DaysInMonth(Today.Year, Today.Month); d++)
            Assert.Contains($"{new DateTime(Today.Year, Today.Month, d):dd/MM/yyyy}", text);
        // The three totals must appear in a row as hh:mm text; totals of 450, 420 and -30 minutes
        // read "07:30 07:00 -00:30".
        Assert.Contains(string.Join(" ", totals.Select(HHmm)), text);
        Assert.Contains("García, Ana", text);

        await app.Tap("FirstButton");
        // From the year calendar, its own FirstButton makes the year report, under the same file
        // name pattern.
        text = PdfText(await app.Tap("FirstButton"), $"{Today:MMMM-yyyy}-Report.pdf");
        Assert.Contains($"Año {Today.Year}", text);
        Assert.Contains("Legenda", text);
        Assert.Contains("Mañana", text);
        // Three months to a row, January to March first.
        var names = Enumerable.Range(1, 12).Select(m => new MonthModel(m, Today.Year, []).Name).ToList();
        // Ordering by position in the text leaves the names unchanged only if January to December
        // appear in that order.
        Assert.Equal(names, names.OrderBy(text.IndexOf));

        // With the server gone, the month report says it has no data.
        await app.Server.StopAsync();
        await app.Do("back");
        Assert.Contains("Toast: No se han podido obtener los datos para el informe.", await app.Tap("SecondButton"));
    }

    [Fact]
    public async Task My_requests_lists_by_tab_shows_a_requests_documents_and_deletes_it()
    {
        await using var app = await AppSession.StartAsync();
        // The comment's semicolon must show as a space, and the two-day span as Desde/Hasta dates.
        var id = await Ask(app, new { tipo = "D", incidencia = "2", comentario = "Obra;Casa", dias = new[] { Span(Today, Today.AddDays(1)) } });
        // The attachment is the text "planta baja", sent base64 encoded under the name plano.txt.
        await Call(app, "ana", "attach", new { id, tipo = "D", fichero = "plano.txt", adjunto = Convert.ToBase64String("planta baja"u8.ToArray()) });
        await Home(app);

        var screen = await app.Tap("Planificaciones");
        Assert.StartsWith("== RequestsPage", screen);
        Assert.Contains("Item \"Días\"", screen);
        Assert.Contains("Obra Casa", screen);
        // The days request is listed under Planificaciones; the Solicitudes tab must be empty.
        Assert.Contains("No tienes solicitudes en este periodo.", await app.Tap("Button \"Solicitudes\""));
        await app.Tap("Button \"Planificaciones\"");

        screen = await app.Tap("Item \"Días\"");
        Assert.Contains($"Desde {Today:dd/MM/yyyy} - Hasta {Today.AddDays(1):dd/MM/yyyy}", screen);
        // Incidence 2 must show as Teletrabajo.
        Assert.Contains("Label: Teletrabajo", screen);
        Assert.Contains("Label: plano.txt", screen);
        Assert.Contains("Opened: file ", await app.Tap("Button \"Ver\""));

        await app.Tap("Button \"Eliminar\"");
        screen = await app.Tap("Ok");
        Assert.Contains("Toast: Solicitud eliminada correctamente.", screen);
        Assert.Contains("No tienes solicitudes en este periodo.", screen);
        // The server's list, a year either side of today, must no longer hold the deleted id.
        Assert.DoesNotContain((await Requests(app)).Children<JObject>(), r => (string)r["id"] == id);
    }

    [Fact]
    public async Task Requesting_days_off_with_a_file_sends_the_request_and_its_attachment()
    {
        await using var app = await AppSession.StartAsync();
        var screen = await FromRequests(app, "Nueva solicitud");
        Assert.StartsWith("== AddRequestPage", screen);
        // Checks come in order: an incidence first, then at least one day.
        Assert.Contains("Toast: Selecciona una incidencia.", await app.Tap("Button \"Enviar\""));
        await app.Pick("Picker \"Selecciona una incidencia\"", "1");
        Assert.Contains("Toast: Selecciona al menos un día.", await app.Tap("Button \"Enviar\""));

        screen = await app.Do($"tap {Day(screen, 1)}");
        // Tapping day 1 and then day 3 selects the range 1 to 3, which goes out as one span.
        await app.Do($"tap {Day(screen, 3)}");
        await app.Type("Editor", "Revisión anual");
        var file = Path.Combine(app.DataFolder, "informe.pdf");
        // The file needs no real PDF content; only its name and icon are checked.
        await File.WriteAllBytesAsync(file, "%PDF-1.4 informe"u8.ToArray());
        // The "file" command sets what the file picker returns; the "+" tap then attaches it.
        await app.Do($"file {file}");
        Assert.Contains("Tap \"pdf_icon\"", await app.Tap("Tap \"+\""));
        // Send is tapped three times at once; the test expects no toast and a single request on
        // the server, so the extra taps must not send again.
        screen = await app.TapAtOnce("Button \"Enviar\"", 3);
        Assert.Contains("Label: Solicitud enviada", screen);
        Assert.DoesNotContain("Toast: ", screen);
        Assert.Contains($"Desde {new DateTime(Today.Year, Today.Month, 1):dd/MM/yyyy} - Hasta {new DateTime(Today.Year, Today.Month, 3):dd/MM/yyyy}", screen);
        Assert.Contains("Label: Médico", screen);

        screen = await app.Tap("Entendido");
        Assert.StartsWith("== RequestsPage", screen);
        Assert.Contains("Revisión anual", screen);
        var request = (await Requests(app)).Single();
        // State "S" is what the server holds for a request just sent.
        Assert.Equal(("D", "1", "S"), ((string)request["tipo"], (string)request["incidencia"], (string)request["estado"]));
        // One span from the 1st to the 3rd of this month, both in yyyyMMdd.
        Assert.Equal($"{Today:yyyyMM}01-{Today:yyyyMM}03", $"{request["dias"][0]["inicio"]}-{request["dias"][0]["fin"]}");
        var docs = await Call(app, "ana", "requestDoc", new { id = (string)request["id"], tipo = "D" });
        Assert.Equal("informe.pdf", (string)docs["list"].Single()["Metadata"]["Name"]);
    }

    [Fact]
    public async Task A_day_type_change_is_requested_and_edited()
    {
        await using var app = await AppSession.StartAsync();
        var screen = await FromRequests(app, "Cambio de día");
        Assert.StartsWith("== ChangeTypeOfDayPage", screen);
        screen = await app.Do($"tap {Day(screen, 2)}");
        Assert.Contains("Label: Tipo de día actual", screen);
        // Entry 4 must read Tarde; the edit below picks entry 2, which the server must hold as
        // jornada "L".
        await app.Pick("Picker \"Selecciona un tipo de día\"", "4");
        screen = await app.Tap("Solicitar cambio");
        Assert.Contains("Label: Solicitud enviada", screen);
        Assert.Contains("Label: Tarde", screen);

        await app.Tap("Entendido");
        await app.Tap("Button \"Solicitudes\"");
        await app.Tap("Item \"Cambio de día\"");
        screen = await app.Tap("Button \"Editar\"");
        // Editing opens the same page under the "Editar cambio de día" title.
        Assert.StartsWith("== ChangeTypeOfDayPage \"Editar cambio de día\"", screen);
        await app.Pick("Picker \"Selecciona un tipo de día\"", "2");
        Assert.Contains("Label: Solicitud modificada", await app.Tap("Solicitar cambio"));

        var request = (await Requests(app)).Single();
        Assert.Equal(("J", "L", $"{Today:yyyyMM}02"), ((string)request["tipo"], (string)request["jornada"], (string)request["dia"]));
    }

    [Fact]
    public async Task Hour_requests_need_hours_and_an_incidence_for_each()
    {
        await using var app = await AppSession.StartAsync();
        var screen = await FromRequests(app, "Nueva solicitud");
        await app.Pick("Switch \"Todo el día\"", "off");
        // With the whole-day switch off, hours are required first, then an incidence for each slot
        // added by "+".
        Assert.Contains("Toast: Indica las horas de la solicitud.", await app.Tap("Button \"Enviar\""));
        screen = await app.Tap("Tap \"+\"");
        Assert.Contains("Toast: Selecciona una incidencia para cada franja horaria.", await app.Tap("Button \"Enviar\""));

        await app.Do($"tap {Day(screen, 4)}");
        await app.Pick("TimePicker", "09:00");
        // The second picker is found by its unset 00:00 value, since the first now reads 09:00.
        await app.Pick("TimePicker = 00:00", "11:30");
        // The slot's incidence picker has an empty title; its entry 0 must go out as incidence 5.
        await app.Pick("Picker \"\"", "0");
        screen = await app.Tap("Button \"Enviar\"");
        Assert.Contains("Label: 09:00 - 11:30", screen);
        var request = (await Requests(app)).Single();
        Assert.Equal("H", (string)request["tipo"]);
        Assert.Equal("09:00-11:30-5", $"{request["horas"][0]["inicio"]}-{request["horas"][0]["fin"]}-{request["horas"][0]["incidencia"]}");
    }

    [Fact]
    public void Selected_days_toggle_fill_ranges_and_go_out_as_runs_of_consecutive_days()
    {
        // No services are needed: the view model gets nulls and a hand-made March 2025 of 31 days,
        // all in the month.
        var vm = new AddRequestViewModel(null, null) { Month = new MonthModel(3, 2025, Enumerable.Range(1, 31).Select(d => new DayModel { DateTime = new(2025, 3, d), IsDayOfThisMonth = true }).ToList()) };
        void Tap(params int[] days) { foreach (var d in days) vm.DayTapped(vm.Month.Days[d - 1]); }
        // Slicing yyyyMMdd from index 6 leaves the day, so a run reads as "03-06".
        string Runs() => string.Join(",", vm.SplitDays().Select(r => $"{r.inicio[6..]}-{r.fin[6..]}"));

        // Tapping 3 and 6 fills 3 to 6; tapping 10 twice clears it again and 12 stands alone;
        // tapping 4 inside the range clears only 4, splitting it into 3 and 5-6.
        Tap(3, 6);
        Assert.Equal("03-06", Runs());
        Tap(10, 10, 12);
        Assert.Equal("03-06,12-12", Runs());
        Tap(4);
        Assert.Equal("03-03,05-06,12-12", Runs());
        Assert.Equal([3, 5, 6, 12], vm.Month.Days.Where(d => d.IsSelected).Select(d => d.DateTime.Day));
    }

    [Fact]
    public async Task Request_filters_ask_the_server_for_the_states_and_keep_the_types_wanted()
    {
        // Settings.User is static state the service reads; its id "1" is what the employee query
        // sends, while the manager query sends the 4 passed in.
        Settings.User = new UserModel { Id_User = "1" };
        var network = new FakeNetwork();
        var service = new PlanificationService(network);

        var pending = await service.GetPlanifications(Today, PlanFilterRequest.Pending, PlanType.Days | PlanType.Hours, PlanUserType.Manager, 1, 4);
        await service.GetPlanifications(Today, PlanFilterRequest.Managed, PlanType.All, PlanUserType.Employee, 2);

        // The fake returns types D, M, H and J; asking for Days and Hours must keep D and H, in
        // that order.
        Assert.Equal(["D", "H"], pending.Select(p => p.tipo));
        // A D with a single dia counts as one day; an H with no dias and one hour slot as not all
        // day with MoreHours.
        Assert.Equal(PlanDayDuration.OneDay, pending[0].NumberDays);
        Assert.Equal((PlanDayType.NotAllDay, PlanHourType.MoreHours), (pending[1].DayType, pending[1].HourType));
        var (first, second) = (network.Sent[0], network.Sent[1]);
        // Pending must ask for requested only, as manager; Managed as employee asks for all three
        // states.
        Assert.Equal(("4", false, false, true, true), (first.id_user, first.filter.accepted, first.filter.rejected, first.filter.requested, first.filter.isManager));
        Assert.Equal(("1", true, true, true, false), (second.id_user, second.filter.accepted, second.filter.rejected, second.filter.requested, second.filter.isManager));
        // The employee query's end is two years past Today.
        Assert.Equal($"{Today.AddYears(2):yyyyMMdd}", second.fin);
    }

    /// <summary>
    /// Records each request sent and answers every call with the same four requests, whatever the
    /// endpoint; calls without a request body throw.
    /// </summary>
    sealed class FakeNetwork : INetworkService
    {
        public List<PlanificationRequest> Sent { get; } = [];
        public Task TryLogin() => Task.CompletedTask;
        public Task<R> Get<R>(Endpoints endpoints, bool showError = false) => throw new NotSupportedException();
        public Task<R> Get<R, Q>(Q request, Endpoints endpoints, bool showError = false)
        {
            // A request of another type is recorded as null.
            Sent.Add(request as PlanificationRequest);
            object response = new PlanificationResponse
            {
                request = [new() { tipo = "D", dia = "20250301" }, new() { tipo = "M", hora = "08:00" }, new() { tipo = "H", dias = [], horas = [new()] }, new() { tipo = "J", dia = "20250302" }]
            };
            return Task.FromResult((R)response);
        }
    }

    /// <summary>The number of day <paramref name="day"/> of the month shown, counted from the first "1" among the day cells.</summary>
    static int Day(string screen, int day) => Days(screen)[day - 1];

    static List<int> Days(string screen)
    {
        // Matches lines such as [n] Item "d" or [n] Tap "d": n is the element number the tap
        // command uses, d the day shown.
        var cells = Regex.Matches(screen, @"^\[(\d+)\] (?:Item|Tap) ""(\d+)""", RegexOptions.Multiline).Select(m => (n: int.Parse(m.Groups[1].Value), day: int.Parse(m.Groups[2].Value))).ToList();
        // Days before the first 1 are skipped, and counting stops when the numbers break: cells
        // 30, 31, 1 … 28, 1, 2 give the 28 element numbers of February's days.
        return cells.SkipWhile(c => c.day != 1).Select((c, i) => (c, i)).TakeWhile(x => x.c.day == x.i + 1).Select(x => x.c.n).ToList();
    }

    /// <summary>Logs ana in and waits for Home's cards, which can come a moment after the login settles.</summary>
    static async Task Home(AppSession app, bool remember = false)
    {
        var screen = await app.LogIn(remember: remember);
        // Up to five 1 s waits are given for the Calendario card.
        for (int i = 0; i < 5 && !screen.Contains("Tap \"Calendario\""); i++) screen = await app.Do("wait 1");
    }

    /// <summary>From Home, the requests page's "+" menu action.</summary>
    static async Task<string> FromRequests(AppSession app, string action)
    {
        await Home(app);
        await app.Tap("Planificaciones");
        await app.Tap("FirstButton");
        return await app.Tap(action);
    }

    /// <summary>
    /// Days go out as yyyyMMdd.
    /// </summary>
    static object Span(DateTime from, DateTime to) => new { inicio = $"{from:yyyyMMdd}", fin = $"{to:yyyyMMdd}" };

    /// <summary>Ana asks for a request straight to the server; returns its id.</summary>
    static async Task<string> Ask(AppSession app, object content) => (string)(await Call(app, "ana", "requestChange", new { accion = "C", content }))["id"];

    /// <summary>
    /// A window from a year back to a year ahead with all three states, so any request a test makes
    /// is listed.
    /// </summary>
    static async Task<JArray> Requests(AppSession app) => (JArray)(await Call(app, "ana", "requests",
        new { inicio = $"{Today.AddYears(-1):yyyyMMdd}", fin = $"{Today.AddYears(1):yyyyMMdd}", filter = new { accepted = true, rejected = true, requested = true } }))["request"];

    /// <summary>Calls the server as a seed user of DEMO (elena as manager) with a session of its own.</summary>
    static async Task<JObject> Call(AppSession app, string user, string endpoint, object body)
    {
        // Only elena is called as manager; a status other than success throws, and a body not
        // starting with "{" gives null.
        var text = await (await app.CallServer(user, endpoint, body, user == "elena")).EnsureSuccessStatusCode().Content.ReadAsStringAsync();
        return text.StartsWith('{') ? JObject.Parse(text) : null;
    }

    /// <summary>
    /// A leading "-" sets the sign: "-01:30" gives -90 and "07:30" gives 450.
    /// </summary>
    static int Minutes(string hhmm) => (hhmm.StartsWith('-') ? -1 : 1) * (int)TimeSpan.ParseExact(hhmm.TrimStart('-'), @"hh\:mm", CultureInfo.InvariantCulture).TotalMinutes;

    /// <summary>
    /// The inverse of Minutes: -90 gives "-01:30" and 0 gives "00:00".
    /// </summary>
    static string HHmm(int minutes) => $"{(minutes < 0 ? "-" : "")}{Math.Abs(minutes) / 60:00}:{Math.Abs(minutes) % 60:00}";

    /// <summary>Checks the report the screen says was opened and returns the text its pages draw (a sign is drawn apart from its number).</summary>
    static string PdfText(string screen, string fileName)
    {
        // The path comes from the "Opened: file" line and must end with the expected file name.
        var path = Regex.Match(screen, @"Opened: file (\S+)").Groups[1].Value;
        Assert.EndsWith(fileName, path);
        var text = new StringBuilder();
        // Each content stream is read decoded as Latin-1 text, and every string before a Tj
        // operator is collected, escapes left as written, followed by a space.
        foreach (var page in PdfReader.Open(path, PdfDocumentOpenMode.ReadOnly).Pages)
            foreach (var item in page.Contents.Elements)
                foreach (Match m in Regex.Matches(Encoding.Latin1.GetString(((PdfDictionary)((PdfReference)item).Value).Stream.UnfilteredValue), @"\(((?:\\.|[^\\)])*)\)\s*Tj"))
                    text.Append(m.Groups[1].Value).Append(' ');
        // A minus drawn as its own string comes out as "- 01:30 "; the replace joins it back to
        // "-01:30".
        return text.ToString().Replace("- ", "-");
    }
}
