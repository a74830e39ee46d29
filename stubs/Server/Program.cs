// Stand-in for the company's server that the app posts to (NetworkService: POST of JSON to {base}/{Endpoints name}).
// ASP.NET Core minimal API on 127.0.0.1 over the seed data in seed.json, state kept in memory; see README.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalteDor.Server;

public static class ServerHost
{
    /// <summary>Starts the server on http://127.0.0.1:port (0 = a free port) with a fresh copy of the seed state.</summary>
    public static async Task<WebApplication> StartAsync(int port = 0, string seedPath = null)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var app = builder.Build();
        var store = Store.Load(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
        app.MapPost("/{endpoint}", (HttpContext ctx, string endpoint) => Api.Handle(store, ctx, endpoint));
        await app.StartAsync();
        return app;
    }

    /// <summary>The bound address, e.g. http://127.0.0.1:8092 (the value for ZALTEDOR_ENDPOINT).</summary>
    public static string Url(this WebApplication app) => app.Urls.First();

    public static async Task Main(string[] args)
    {
        int i = Array.IndexOf(args, "--port"), s = Array.IndexOf(args, "--seed");
        string port = i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable("ZALTEDOR_SERVER_PORT");
        var app = await StartAsync(int.TryParse(port, out var p) ? p : 8092, s >= 0 && s + 1 < args.Length ? args[s + 1] : null);
        Console.WriteLine($"ZalteDor server listening on {app.Url()}");
        await app.WaitForShutdownAsync();
    }
}

public class Call
{
    public Store St;
    public HttpContext Http;
    public JObject B;
    public Session S;
    public Company Co => S.Co;
    public User U => S.U;
}

public static partial class Api
{
    const string Cookie = "zsesion";

    static readonly Dictionary<string, Func<Call, IResult>> Handlers = new()
    {
        ["login"] = Login, ["chpwd"] = ChangePassword, ["gmt"] = Gmt, ["inputs"] = Inputs, ["days"] = Shifts, ["counters"] = Counters,
        ["mark"] = MarkClock, ["values"] = Values, ["calendar"] = Calendar, ["employees"] = Employees, ["dashboard"] = Dashboard,
        ["requests"] = Requests, ["requestChange"] = RequestChange, ["attach"] = Attach, ["requestDoc"] = RequestDoc, ["signDoc"] = SignDoc,
    };

    public static async Task<IResult> Handle(Store st, HttpContext ctx, string endpoint)
    {
        if (!Handlers.TryGetValue(endpoint, out var handler)) return Results.NotFound();
        string text = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
        JObject body;
        try
        {
            body = string.IsNullOrWhiteSpace(text) ? new JObject()
                : JsonConvert.DeserializeObject<JObject>(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        }
        catch (JsonException) { return Results.BadRequest(); }
        lock (st)
        {
            var session = st.Sessions.GetValueOrDefault((string)body["sesion"] ?? "") ?? st.Sessions.GetValueOrDefault(ctx.Request.Cookies[Cookie] ?? "");
            var call = new Call { St = st, Http = ctx, B = body, S = session };
            if (call.S == null && endpoint != "login" && endpoint != "gmt") return Results.Unauthorized();
            return handler(call);
        }
    }

    static IResult Json(object o) => Results.Content(JsonConvert.SerializeObject(o), "application/json");
    static IResult Code(int status) => Results.StatusCode(status);
    static IResult Refuse(int status, string text) => Results.Text(text, "text/plain", null, status);
    static int Int(JToken t) => int.TryParse((string)t, out var v) ? v : 0;
    static JObject Obj(JToken t) => t as JObject ?? new JObject();

    /// <summary>The worker a call is about: id_user 0/absent or the caller's own id is the caller; a team member only in a manager session.</summary>
    static User Target(Call c, JToken idUser)
    {
        int id = Int(idUser);
        if (id == 0 || id == c.U.id) return c.U;
        return c.S.Manager && c.U.team.Contains(id) ? c.Co.UserById(id) : null;
    }

    static IResult Login(Call c)
    {
        var co = c.St.companies.Find(x => string.Equals(x.host, (string)c.B["empresa"], StringComparison.OrdinalIgnoreCase));
        if (co == null) return Code(404);
        if (!co.licencia) return Code(409);
        var u = co.users.Find(x => string.Equals(x.user, (string)c.B["usuario"], StringComparison.OrdinalIgnoreCase));
        if (u == null) return Code(404);
        if (u.pass != (string)c.B["clave"]) return Code(401);
        bool manager = (bool?)Obj(c.B["options"])["manager"] ?? false;
        if (manager && !u.manager) return Code(403);
        var s = new Session(Guid.NewGuid().ToString("N"), co, u, manager);
        c.St.Sessions[s.Token] = s;
        c.Http.Response.Cookies.Append(Cookie, s.Token, new CookieOptions { HttpOnly = true, Path = "/" });
        var options = new Dictionary<string, object> { ["geofenceCoordinates"] = u.geofences };
        if (manager) options["employees"] = Team(co, u).Select(w => Worker(co, w, DateTime.Now)).ToList();
        return Json(new
        {
            nombre = u.name, card = u.card, id_user = u.id.ToString(), logo = Array.Empty<string>(), origen = 0, version = "1.0",
            funciones = u.rights, op = 0, sesion = s.Token, resultado = "OK", msg = (string)null, changePassword = u.mustChange,
            device_id = (string)c.B["device_id"], options
        });
    }

    static IResult ChangePassword(Call c)
    {
        string clave = (string)c.B["clave"] ?? "";
        string msg = clave.Length < 4 ? "La contraseña debe tener al menos 4 caracteres."
            : clave == c.U.pass ? "La nueva contraseña debe ser distinta de la actual." : null;
        if (msg == null) { c.U.pass = clave; c.U.mustChange = false; }
        return Json(new { sesion = c.S.Token, op = 0, ok = msg == null, msg, origen = 0 });
    }

    /// <summary>origen: the server's offset from GMT in minutes; hora: its local time.</summary>
    static IResult Gmt(Call c) =>
        Json(new { origen = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes, hora = DateTime.Now.ToString("yyyyMMddHHmmss") });

    static IResult Catalog(Call c, Func<object> answer) => Target(c, c.B["id_user"]) == null ? Code(403) : Json(answer());

    static IResult Inputs(Call c) => Catalog(c, () => new
    {
        session = c.S.Token, op = 0, inputs = c.Co.inputs.Select(g => new { g.tipo_input, g.lista })
    });

    static IResult Shifts(Call c) => Catalog(c, () => new
    {
        jornadas = c.Co.jornadas.Select(s => new { s.id, s.texto, s.color, s.festiva })
    });

    static IResult Counters(Call c) => Catalog(c, () => new { sesion = c.S.Token, op = 0, datos = c.Co.counters, origen = 0 });

    static IEnumerable<User> Team(Company co, User manager) => manager.team.Select(co.UserById).Where(w => w != null);

    static object Worker(Company co, User w, DateTime now) => new { Id = w.id, Name = w.name, Shift = new DayCalc(co, w, now, now).Shift.texto };
}
