// My team: the manager's dashboard, the team's list and a worker's day, the team's requests answered.
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalteDor.Server;
using ZalteDor.Tests.Harness;

namespace ZalteDor.Tests;

/// <summary>
/// Each test starts its own AppSession, so every one begins from the server's seed state and an
/// empty phone folder. The assertions name seed workers and requests by the names the screen shows.
/// </summary>
public class ManagerTests
{
    /// <summary>Posts to the in-process server as a seed user (a fresh session of its own) and returns the answer's text.</summary>
    static async Task<string> Post(AppSession app, string user, string endpoint, object body, bool manager = false) =>
        await (await app.CallServer(user, endpoint, body, manager)).Content.ReadAsStringAsync();

    /// <summary>
    /// Sends one "In" clock with incidence "0" through a fresh server login for that user. The
    /// moment is written as yyyyMMddHHmmss, so 14:02:05 on 5 March 2025 becomes 20250305140205.
    /// </summary>
    static Task<string> Mark(AppSession app, string user, DateTime at) => Post(app, user, "mark",
        new { hora = at.ToString("yyyyMMddHHmmss"), sentido = "In", inputs = new { incidencia = "0" }, geo = "" });

    /// <summary>A moment earlier today: part thirds of the time since midnight.</summary>
    static DateTime Earlier(int part) => DateTime.Today.AddTicks((DateTime.Now - DateTime.Today).Ticks * part / 3);

    /// <summary>The state (S, A, R) the server keeps for a worker's request.</summary>
    static async Task<string> State(AppSession app, string user, string id) =>
        (string)JObject.Parse(await Post(app, user, "requests", new
        {
            inicio = DateTime.Today.AddYears(-1).ToString("yyyyMMdd"), fin = DateTime.Today.AddYears(1).ToString("yyyyMMdd"),
            filter = new { accepted = true, rejected = true, requested = true, isManager = false }
        }))["request"].First(r => (string)r["id"] == id)["estado"];

    /// <summary>The manager's login: the mode switch ("zalteDor", not the logo) first, then elena's credentials.</summary>
    static async Task<string> LogInManager(AppSession app)
    {
        // The quotes make Number pick the element whose line holds the exact caption "zalteDor".
        // The switch has to be on before LogIn types the credentials.
        await app.Tap("\"zalteDor\"");
        // The password defaults to "elena1234" in LogIn, and Done on the password field submits
        // the form.
        return await app.LogIn("elena");
    }

    [Fact]
    public async Task Manager_login_shows_the_counts_the_server_computes_and_logs_out()
    {
        await using var app = await AppSession.StartAsync();
        // One In clock for ana, two thirds of the way through today, is what puts exactly one
        // worker under Working.
        await Mark(app, "ana", Earlier(2));
        // The counts come straight from the server under a separate manager login as user 5. The
        // screen is then checked against what the server computes, not against fixed numbers.
        var counts = JObject.Parse(await Post(app, "elena", "dashboard", new { id_user = "5", asManager = true }, true))["resultado"];
        var screen = await LogInManager(app);

        Assert.StartsWith("== MyTeamHomePage", screen);
        Assert.Equal(1, (int)counts["Working"]);
        // Each caption must be followed on the next rendered line by a label holding the server's
        // count for its key. For example, with counts["Working"] = 1 the screen must contain Tap
        // "Trabajando", a newline, then "Label: 1".
        foreach (var (caption, key) in new[] { ("Trabajando", "Working"), ("En la empresa", "Presential"), ("Teletrabajando", "RemoteWorking"),
                     ("Ausencias justificadas", "JustifiedAbsence"), ("Ausencias sin justificar", "NoJustifiedAbsence"), ("Próximas ausencias", "FutureAbsences") })
            Assert.Matches($"Tap \"{caption}\"\nLabel: {counts[key]}\n", screen);
        // The seed state leaves two requests pending for elena's team; the approval test below
        // raises this to three.
        Assert.Contains("Label: Notificaciones pendientes: 2", screen);

        await app.Tap("MyTeamSettingsPage");
        // Switching account from the team settings page logs out to the login page.
        Assert.StartsWith("== LoginPage", await app.Tap("Cambiar de cuenta"));
    }

    [Fact]
    public async Task A_worker_links_her_manager_account_opens_her_team_from_Home_and_returns()
    {
        await using var app = await AppSession.StartAsync();
        // Without the mode switch elena logs in as a plain worker, so her team is reached only
        // after linking the manager account in Settings.
        await app.LogIn("elena");
        await app.Tap("SettingsPage");
        await app.Tap("Acceso a Mi Equipo");
        await app.Type("User", "elena");
        await app.Type("Password", "elena1234");
        // Only the presence of a toast is checked, not its wording.
        Assert.Contains("Toast: ", await app.Tap("Continuar"));
        await app.Tap("HomePage");

        var screen = await app.Tap("myTeam");
        Assert.StartsWith("== MyTeamHomePage", screen);
        // Opened from the worker's Home, the team home has a "‹" back button and no team settings
        // tab, unlike after a manager login.
        Assert.Contains("Button \"‹\"", screen);
        Assert.DoesNotContain("Error: ", screen);
        Assert.DoesNotContain("MyTeamSettingsPage", screen);

        // A worker's calendar seen from the team leaves her own calendar hers.
        await app.Tap("Empleados");
        await app.Tap("Item \"2\"");
        // The team worker's calendar shows a Tarde shift.
        Assert.Contains("Label: Tarde", await app.Tap("Calendario"));
        await app.Do("back");
        // The first "‹" leaves the worker and the second leaves the team home for the worker's own
        // Home.
        await app.Tap("Button \"‹\"");
        Assert.StartsWith("== HomePage", await app.Tap("Button \"‹\""));
        // elena's own calendar must still show her Intensiva shift and not the worker's Tarde, so
        // viewing a worker's calendar must not replace the logged-in user's calendar data.
        screen = await app.Tap("Calendario");
        Assert.Contains("Label: Intensiva", screen);
        Assert.DoesNotContain("Label: Tarde", screen);
    }

    [Fact]
    public async Task The_team_list_follows_a_dashboard_count_and_a_name_and_opens_a_workers_day()
    {
        await using var app = await AppSession.StartAsync();
        // Earlier(1) and Earlier(2) are one and two thirds of the time since midnight: at 09:00
        // they give 03:00 and 06:00, so first comes before second.
        DateTime first = Earlier(1), second = Earlier(2);
        await Mark(app, "ana", first);
        // Two In clocks in a row make the second a repeated entry, which the worker's day labels
        // "Entrada repetida".
        await Mark(app, "ana", second);
        await LogInManager(app);

        // Tapping a dashboard count opens the team list filtered by that count: Luis has an
        // upcoming absence and Ana does not.
        var screen = await app.Tap("Próximas ausencias");
        Assert.StartsWith("== WorkersPage \"Próximas ausencias\"", screen);
        Assert.Contains("Martín, Luis", screen);
        Assert.DoesNotContain("García, Ana", screen);
        await app.Do("back");
        screen = await app.Tap("Empleados");
        Assert.StartsWith("== WorkersPage \"Empleados\"", screen);
        Assert.All(new[] { "García, Ana", "Martín, Luis", "López, Marta", "Ruiz, Pablo" }, name => Assert.Contains(name, screen));
        // Typing "garc" into the search narrows the list by name, which drops Luis.
        screen = await app.Type("Buscar empleado", "garc");
        Assert.DoesNotContain("Martín, Luis", screen);

        // With the filter on, the first item is Ana's, so her two clocks appear in her day.
        screen = await app.Tap("Item");
        Assert.Contains("Label: Fichajes del día", screen);
        Assert.Contains("Label: " + first.ToString("HH:mm"), screen);
        Assert.Contains("Label: Entrada repetida a las " + second.ToString("HH:mm"), screen);
        Assert.Contains("Label: Estado actual", screen);
        Assert.StartsWith("== CalendarPage", await app.Tap("Calendario"));
        await app.Do("back");
        Assert.StartsWith("== ClocksPage", await app.Tap("Fichajes"));
    }

    /// <summary>
    /// Compares the requests page's outcome with the states the server keeps afterwards.
    /// </summary>
    [Fact]
    public async Task The_manager_approves_and_denies_pending_requests_and_the_workers_requests_change()
    {
        await using var app = await AppSession.StartAsync();
        var day = DateTime.Today.AddDays(30).ToString("yyyyMMdd");
        // Marta files a request for that single day 30 days ahead. The id in the answer is kept so
        // its state can be read back at the end.
        var made = JObject.Parse(await Post(app, "marta", "requestChange", new
        {
            id_user = 3, accion = "C", content = new { tipo = "D", incidencia = "4", comentario = "Boda", dias = new[] { new { inicio = day, fin = day } } }
        }));
        string id = (string)made["id"];

        // The new request raises the pending count from the seed's two to three.
        Assert.Contains("Notificaciones pendientes: 3", await LogInManager(app));
        var screen = await app.Tap("Notificaciones");
        Assert.StartsWith("== WorkersRequestsPage \"Solicitudes pendientes\"", screen);
        await app.Tap("Item \"López, Marta\"");
        Assert.Contains("Planificación aceptada", await app.Tap("Aceptar"));
        screen = await app.Tap("Entendido");
        // Tapping Entendido closes the confirmation and removes the answered request from the
        // pending list.
        Assert.DoesNotContain("López, Marta", screen);
        await app.Tap("Item \"Martín, Luis\"");
        Assert.Contains("Planificación rechazada", await app.Tap("Rechazar"));
        Assert.DoesNotContain("Martín, Luis", await app.Tap("Entendido"));

        // Back on the team home, the count has dropped by the two answered requests.
        Assert.Contains("Notificaciones pendientes: 1", await app.Do("back"));
        Assert.Equal("A", await State(app, "marta", id));
        // "101" is Luis's seed pending request. State reads each worker's own requests over a
        // window of one year either side of today.
        Assert.Equal("R", await State(app, "luis", "101"));
    }

    [Fact]
    public async Task A_request_answered_elsewhere_meanwhile_shows_the_servers_refusal_and_no_confirmation()
    {
        await using var app = await AppSession.StartAsync();
        await LogInManager(app);
        await app.Tap("Notificaciones");
        await app.Tap("Item \"Martín, Luis\"");
        // The server answers request 101 through a separate manager login while the app still
        // shows it open, so the app's accept then hits a request that is already settled.
        await Post(app, "elena", "requestChange", new { id_user = 2, session_user = 5, accion = "D", content = new { id = "101", tipo = "D" } }, true);

        var screen = await app.Tap("Aceptar");
        Assert.Contains("Toast: La solicitud ya fue resuelta.", screen);
        // No confirmation dialog appears, and the server keeps the state R from the earlier
        // answer.
        Assert.DoesNotContain("Entendido", screen);
        Assert.Equal("R", await State(app, "luis", "101"));
    }

    [Fact]
    public async Task Back_on_the_team_home_asks_to_close_the_app_after_a_manager_login()
    {
        await using var app = await AppSession.StartAsync();
        await LogInManager(app);
        // Back on the root page of a manager login raises the close-app alert instead of leaving.
        // Cancel keeps the team home open.
        var screen = await app.Do("back");
        Assert.Contains("Alert \"Close\"", screen);
        Assert.StartsWith("== MyTeamHomePage", await app.Tap("Cancel"));
    }

    [Fact]
    public async Task A_closed_workers_day_opens_again_for_the_same_worker()
    {
        await using var app = await AppSession.StartAsync();
        await LogInManager(app);
        await app.Tap("Empleados");
        // Opening a worker's day shows "Estado actual", and tapping the worker's name closes it.
        // Choosing the same worker again must reopen the day, not be ignored as an unchanged
        // selection.
        Assert.Contains("Label: Estado actual", await app.Tap("Item \"3\""));
        Assert.DoesNotContain("Estado actual", await app.Tap("Tap \"López, Marta\""));
        Assert.Contains("Label: Estado actual", await app.Tap("Item \"3\""));
    }

    [Fact]
    public async Task The_team_requests_page_lists_by_the_chosen_period_and_tab()
    {
        await using var app = await AppSession.StartAsync();
        await LogInManager(app);

        // Luis made his pending request two days ago and his accepted one ten days ago; Marta's is a missed clock.
        var screen = await app.Tap("Solicitudes");
        Assert.StartsWith("== WorkersRequestsPage \"Solicitudes\"", screen);
        // The default period holds only Luis's pending request.
        Assert.Single(Regex.Matches(screen, "Item \"Martín, Luis\""));
        Assert.DoesNotContain("López, Marta", screen);
        // Picking 1 for Periodo widens the range so his older accepted request also appears,
        // giving two items.
        Assert.Equal(2, Regex.Matches(await app.Pick("Periodo", "1"), "Item \"Martín, Luis\"").Count);
        screen = await app.Tap("Planificaciones");
        // The Planificaciones tab lists Marta's request and none of Luis's.
        Assert.Contains("Item \"López, Marta\"", screen);
        Assert.DoesNotContain("Martín, Luis", screen);
    }
}
