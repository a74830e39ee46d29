// Home and clocking: Home, the clock form, fast clock, offline marks, the week of clocks and a missed-clock
// request, run on the phone against the server replacement; then the rules they rest on.
using System.Globalization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalteDor.Helpers;
using ZalteDor.Models;
using ZalteDor.Services.Statics;
using ZalteDor.Server;
using ZalteDor.Tests.Harness;

namespace ZalteDor.Tests;

public class ClockTests
{
    /// <summary>
    /// Coordinates in the "lat,lon" form the server keeps as a clock's geo; the geofenced test
    /// expects exactly this string after the phone's GPS is set to the same point.
    /// </summary>
    const string Office = "40.4169,-3.7035";

    /// <summary>Posts to the server as user (a fresh login of its own) and returns the answer's text.</summary>
    static async Task<string> Server(AppSession app, string endpoint, object body, string user = "ana") =>
        await (await app.CallServer(user, endpoint, body)).Content.ReadAsStringAsync();

    /// <summary>
    /// Builds the server's mark body: hora is formatted yyyyMMddHHmmss, so 09:05:30 becomes a
    /// string ending in 090530, sentido defaults to "In" and incidencia is always "0".
    /// </summary>
    static object Mark(DateTime at, string sentido = "In", string geo = "") =>
        new { hora = at.ToString("yyyyMMddHHmmss"), sentido, geo, inputs = new { incidencia = "0" } };

    /// <summary>The user's clockings of a day as the server keeps them.</summary>
    static async Task<List<JToken>> Clocks(AppSession app, string user = "ana", DateTime? day = null) =>
        JObject.Parse(await Server(app, "values", new { fecha = $"{day ?? DateTime.Today:yyyyMMdd}", um = true }, user))["movimientos"].ToList();

    /// <summary>
    /// DayOfWeek counts Sunday as 0, so (n + 6) % 7 gives the days back to Monday: Monday 1 → 0,
    /// Sunday 0 → 6. The result is formatted as "dd MMM" in the current culture, so it matches the
    /// start of the week header label.
    /// </summary>
    static string Monday(DateTime day) => day.AddDays(-(((int)day.DayOfWeek + 6) % 7)).ToString("dd MMM", CultureInfo.CurrentCulture);

    [Fact]
    public async Task Home_shows_the_cards_today_and_the_week_and_refreshes()
    {
        await using var app = await AppSession.StartAsync();
        var home = await app.LogIn();
        Assert.StartsWith("== HomePage", home);
        foreach (var card in new[] { "Fichar", "Fichajes", "Calendario", "Tarjeta Virtual", "Planificaciones", "Documentos" })
            Assert.Contains($"Tap \"{card}\"", home);
        Assert.Contains("Label: Tiempo trabajado\nLabel: 00:00", home);
        Assert.Contains("Tap \"Actividad semanal\"", home);
        Assert.Contains("Chart: ", home);
        Assert.DoesNotContain("Tú último fichaje", home);

        // A mark made elsewhere an hour ago (or at midnight) shows after a pull to refresh, with the time worked since.
        var at = DateTime.Now.AddHours(-1) is var h && h.Date == DateTime.Today ? h : DateTime.Today;
        // The mark is an hour old unless that hour falls on yesterday, as at 00:30 where it would
        // be 23:30. In that case it is placed at today's midnight, so it always belongs to today
        // and to Home's last-clock card.
        await Server(app, "mark", Mark(at));
        // Home does not pick up the server's new mark by itself; the pull to refresh is what
        // reloads it.
        home = await app.Tap("RefreshView");
        Assert.Contains($"Label: Tú último fichaje\n[", home);
        Assert.Contains($"Label: {at:HH:mm}", home);
        Assert.DoesNotContain("Label: Tiempo trabajado\nLabel: 00:00", home);
    }

    [Fact]
    public async Task The_clock_card_sends_the_mark_and_Home_shows_it()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn();
        // Three quick taps on the card open one clock page.
        var screen = await app.TapAtOnce("Tap \"Fichar\"", 3);
        Assert.StartsWith("== ClockInPage", screen);
        Assert.DoesNotContain("ClockInPage)", screen);
        // The map shows the phone's position, and that same pair is what the server later stores
        // as geo.
        Assert.Contains("Map: 40.4168, -3.7038", screen);
        // Picking "2" shows "Médico" and reaches the server as incidencia "1", as the final
        // assertion checks.
        await app.Pick("Picker \"Incidencia\"", "2");
        screen = await app.Tap("¡Fichar!");
        Assert.Contains("Entrada registrada a las", screen);
        Assert.Contains("Label: Médico", screen);

        screen = await app.Tap("¡Hecho!");
        Assert.StartsWith("== HomePage", screen);
        Assert.Contains("Tú último fichaje", screen);
        var clock = Assert.Single(await Clocks(app));
        // A mark sent from the form is stored with sentido "e". The tuple compares all three
        // fields in one assertion.
        Assert.Equal(("e", "1", "40.4168,-3.7038"), ((string)clock["sentido"], (string)clock["inputs"]["incidencia"], (string)clock["geo"]));
    }

    [Fact]
    public async Task A_geofenced_worker_is_refused_outside_and_clocks_inside()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn("luis");
        // Do runs its commands in order, moving the GPS before tapping. Number looks up the card's
        // item number on the current screen, so the tap lands on "Fichar".
        var screen = await app.Do("gps 41 2", $"tap {app.Number("Tap \"Fichar\"")}");
        // Outside the geofence the page shows the refusal in place of the clock button.
        Assert.Contains("Button \"Tu posición no es válida para fichar. / Revisa que tengas activado el permiso GPS", screen);
        Assert.DoesNotContain("¡Fichar!", screen);

        // The GPS is set to the same point as Office, and "back" leaves the refused page so the
        // card can be opened again.
        await app.Do("gps 40.4169 -3.7035", "back");
        await app.Tap("Tap \"Fichar\"");
        Assert.Contains("Entrada registrada", await app.Tap("¡Fichar!"));
        Assert.Equal(Office, (string)Assert.Single(await Clocks(app, "luis"))["geo"]);
    }

    [Fact]
    public async Task A_worker_never_geolocated_clocks_without_a_position()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn("marta");
        var screen = await app.Tap("Tap \"Fichar\"");
        // A user without a position gets no map, and the server stores an empty geo.
        Assert.DoesNotContain("Map:", screen);
        Assert.Contains("registrada", await app.Tap("¡Fichar!"));
        Assert.Equal("", (string)Assert.Single(await Clocks(app, "marta"))["geo"]);
    }

    [Fact]
    public async Task Fast_clock_from_Home_sends_a_mark_without_the_form()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn();
        // The fast-clock button is hidden until the setting is turned on.
        Assert.DoesNotContain("Button \"Fichaje rapido\"", app.Text);
        await app.Tap("SettingsPage");
        await app.Tap("Tap \"Fichaje rapido\"");
        await app.Tap("HomePage");
        var home = await app.Tap("Button \"Fichaje rapido\"");
        Assert.Contains("Toast: Fichaje realizado correctamente.", home);
        Assert.Contains("Tú último fichaje", home);
        Assert.Single(await Clocks(app));
    }

    [Fact]
    public async Task An_offline_mark_is_kept_on_the_phone_and_sent_when_back_online()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn();
        await app.Tap("Tap \"Fichar\"");
        // The network goes off in the same command batch as the tap, so the mark is made while
        // offline.
        var screen = await app.Do("net off", $"tap {app.Number("¡Fichar!")}");
        Assert.Contains("Label: No hay conexión a Internet", screen);
        await app.Tap("¡Hecho!");
        // While offline the server has nothing; the mark waits on the phone.
        Assert.Empty(await Clocks(app));

        // Turning the network back on is enough to send the kept mark, with no further tap.
        await app.Do("net on");
        Assert.Single(await Clocks(app));
        await app.Tap("Tap \"Fichajes\"");
        // After the sync, today's day in the week view shows the clock's map pin.
        Assert.Contains("Tap \"LastClockPin\"", await app.Tap($"Tap \"{DateTime.Today.Day}\""));
    }

    [Fact]
    public async Task The_week_of_clocks_runs_Monday_to_Sunday_with_each_days_clocks_and_map()
    {
        await using var app = await AppSession.StartAsync();
        // The mark is five minutes old, or at today's midnight when five minutes ago falls on
        // yesterday.
        var at = DateTime.Now.Date == DateTime.Now.AddMinutes(-5).Date ? DateTime.Now.AddMinutes(-5) : DateTime.Today;
        await Server(app, "mark", Mark(at, geo: Office));
        // The mark exists before login, so the first week load includes it. Remember is needed for
        // the restart at the end.
        await app.LogIn(remember: true);
        var week = await app.Tap("Tap \"Fichajes\"");
        Assert.StartsWith("== ClocksPage", week);
        // This is the same Monday arithmetic as the Monday helper, kept as a date for AddDays.
        var monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
        Assert.Contains($"Label: {Monday(DateTime.Today)} - {monday.AddDays(6):dd MMM}", week);
        for (int i = 0; i < 7; i++)
            Assert.Contains($"Tap \"{monday.AddDays(i).Day}\"\nLabel: {monday.AddDays(i):dddd}", week);

        var day = await app.Tap($"Tap \"{DateTime.Today.Day}\"");
        Assert.Contains($"Label: {at:HH:mm}", day);
        Assert.Contains("Label: Detalles", day);
        // The pin opens a map of the clock's geo, written back as "lat, lon".
        var map = await app.Tap("Tap \"LastClockPin\"");
        Assert.Contains("Tap \"Ubicación del fichaje\"", map);
        Assert.Contains("Map: 40.4169, -3.7035", map);

        // "‹" moves back one week, so the header starts at the previous Monday.
        Assert.Contains($"Label: {Monday(DateTime.Today.AddDays(-7))} -", await app.Tap("Tap \"‹\""));
        // Two quick taps on the next week while it loads move one week, so the one before is the week left.
        Assert.Contains($"Label: {Monday(DateTime.Today)} -", await app.TapAtOnce("Tap \"›\""));
        Assert.Contains($"Label: {Monday(DateTime.Today.AddDays(-7))} -", await app.Tap("Tap \"‹\""));

        // The remembered login's next start shows the week it loaded before the day types.
        await app.BootAsync();
        // Today's tile is present right after the restart, before the page reloads.
        Assert.Contains($"Tap \"{DateTime.Today.Day}\"", await app.Tap("Tap \"Fichajes\""));
    }

    [Fact]
    public async Task A_missed_clock_request_with_a_file_is_listed_by_the_server()
    {
        await using var app = await AppSession.StartAsync();
        // The file lives under the app's data folder, where the "file" command hands it to the
        // picker.
        var file = Path.Combine(app.DataFolder, "justificante.pdf");
        // The text only needs to begin with a PDF header; the page then shows it with pdf_icon.
        File.WriteAllText(file, "%PDF-1.4 justificante");
        await app.LogIn();
        await app.Tap("Tap \"Planificaciones\"");
        await app.Tap("FirstButton");
        var screen = await app.Tap("Tap \"Añadir fichaje\"");
        Assert.StartsWith("== AddClockInPage", screen);
        // "15" picks the 15th of the current month, which is the dia checked below.
        await app.Tap("Item \"15\"");
        await app.Pick("TimePicker", "08:15");
        await app.Type("Entry \"\"", "Olvidé fichar");
        // The file command queues the document before the item whose text is that glyph is tapped.
        await app.Do($"file {file}", $"tap {app.Number("\\uF0FE")}");
        Assert.Contains("pdf_icon", app.Text);
        screen = await app.Tap("Button \"Añadir fichaje\"");
        Assert.Contains("Label: Solicitud enviada", screen);

        // The query lists requested items with an open end date; the answer's list is under
        // "request".
        var requests = JObject.Parse(await Server(app, "requests", new { inicio = "20000101", fin = "", filter = new { requested = true } }))["request"];
        // Requests with tipo "M" from employee "1" are narrowed to exactly one.
        var request = Assert.Single(requests, r => (string)r["tipo"] == "M" && (string)r["idEmp"] == "1");
        var day = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 15);
        // dia comes back as yyyyMMdd and hora as HH:mm, with the comment typed in the Entry.
        Assert.Equal(($"{day:yyyyMMdd}", "08:15", "Olvidé fichar"), ((string)request["dia"], (string)request["hora"], (string)request["comentario"]));
        // requestDoc lists the request's attachments, and each keeps its file name under
        // Metadata.Name.
        var docs = JObject.Parse(await Server(app, "requestDoc", new { id = (string)request["id"], tipo = "M" }))["list"];
        Assert.Equal("justificante.pdf", (string)Assert.Single(docs)["Metadata"]["Name"]);
    }

    // Rules

    [Fact]
    public void The_geofence_radius_is_in_kilometres_and_only_binds_users_with_geofences()
    {
        // Settings is static and shared, so the originals are saved here and put back in finally,
        // even when an assertion fails.
        var (user, saved) = (Settings.User, Settings.GeofencesList);
        try
        {
            var office = new Location(40.4168, -3.7038);
            // 111.195 km per degree of latitude turns a distance into a point due north; 0.4 km
            // adds about 0.0036 degrees.
            Location north(double km) => new(office.Latitude + km / 111.195, office.Longitude);
            Settings.User = new UserModel { HasGeofences = true };
            Settings.GeofencesList = [new GeofenceModel { Lat = office.Latitude, Lon = office.Longitude, KmRadius = 0.5f }];
            // With a 0.5 km radius, 0.4 km is inside, 0.6 km is outside and a missing position is
            // refused.
            Assert.True(LocationService.IsInsideRadius(north(0.4)));
            Assert.False(LocationService.IsInsideRadius(north(0.6)));
            Assert.False(LocationService.IsInsideRadius(null));

            // Without saved geofences the user's own apply; a second geofence widens the area.
            Settings.GeofencesList = [];
            // The second fence sits 0.01 degrees north, about 1.11 km, with a 1 km radius, so it
            // reaches about 2.11 km. At 1.5 km the point is about 0.39 km from it and inside; at
            // 2.5 km it is about 1.39 km away and outside.
            Settings.User.Geofences = [new GeofenceModel { Lat = office.Latitude, Lon = office.Longitude, KmRadius = 0.5f },
                new GeofenceModel { Lat = office.Latitude + 0.01, Lon = office.Longitude, KmRadius = 1 }];
            Assert.True(LocationService.IsInsideRadius(north(1.5)));
            Assert.False(LocationService.IsInsideRadius(north(2.5)));

            // Without the flag any position is accepted, even 100 km away.
            Settings.User.HasGeofences = false;
            Assert.True(LocationService.IsInsideRadius(north(100)));
        }
        finally
        {
            (Settings.User, Settings.GeofencesList) = (user, saved);
        }
    }

    [Fact]
    public async Task Offline_marks_survive_a_restart_and_reach_the_server_at_the_next_login()
    {
        await using var app = await AppSession.StartAsync();
        // Remember lets the restart log in again without typing.
        await app.LogIn(remember: true);
        await app.Tap("Tap \"Fichar\"");
        await app.Do("net off", $"tap {app.Number("¡Fichar!")}");
        await app.Tap("¡Hecho!");
        Assert.Empty(await Clocks(app));

        // The restart drops the running app; the kept mark is sent during the automatic login.
        await app.BootAsync();
        Assert.StartsWith("== HomePage", app.Text);
        Assert.Single(await Clocks(app));
    }

    [Fact]
    public async Task Fast_clock_offline_is_refused_without_the_offline_right_and_kept_with_it()
    {
        // Each user gets a session of their own, so the two runs share no kept marks or settings.
        async Task<(string Home, int Sent)> FastClockOffline(string user)
        {
            await using var app = await AppSession.StartAsync();
            await app.LogIn(user);
            await app.Tap("SettingsPage");
            await app.Tap("Tap \"Fichaje rapido\"");
            await app.Tap("HomePage");
            var home = await app.Do("net off", $"tap {app.Number("Button \"Fichaje rapido\"")}");
            // Nothing reaches the server while offline in either case.
            Assert.Empty(await Clocks(app, user));
            await app.Do("net on");
            // The count after reconnecting tells whether a mark was kept: zero means it was
            // dropped.
            return (home, (await Clocks(app, user)).Count);
        }

        var marta = await FastClockOffline("marta");
        Assert.Contains("Toast: No tienes permiso para fichar sin conexión a Internet.", marta.Home);
        Assert.Equal(0, marta.Sent);
        var ana = await FastClockOffline("ana");
        Assert.Contains("Toast: Fichaje realizado en modo offline.", ana.Home);
        Assert.Equal(1, ana.Sent);
    }

    [Fact]
    public async Task Yesterdays_anomalies_show_once_however_often_Home_refreshes()
    {
        await using var app = await AppSession.StartAsync();
        var yesterday = DateTime.Today.AddDays(-1);
        // Two In marks an hour apart yesterday, at 09:00 and 10:00, make the second one a repeated
        // entry.
        await Server(app, "mark", Mark(yesterday.AddHours(9)));
        await Server(app, "mark", Mark(yesterday.AddHours(10)));
        var home = await app.LogIn();
        Assert.Contains("Label: Anomalías detectadas", home);
        Assert.Contains("Label: Entrada repetida a las 10:00", home);
        home = await app.Tap("RefreshView");
        // Splitting into lines and requiring a single exact match shows the refresh did not add
        // the anomaly twice.
        Assert.Single(home.Split('\n'), l => l == "Label: Entrada repetida a las 10:00");
    }
}
