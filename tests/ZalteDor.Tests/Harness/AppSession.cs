// Test harness: each test boots the app as the phone does (stubs/Android's start, so the app's own MauiProgram) on a fresh
// phone data folder, with the server replacement in-process on a free 127.0.0.1 port, and drives it through the phone's screen.
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Runtime.Loader;
using AndroidHost;
using Microsoft.AspNetCore.Builder;
using Xunit;
using TextPhone;
using ZalteDor.Server;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalteDor.Tests.Harness;

public sealed class AppSession : IAsyncDisposable
{
    public WebApplication Server { get; private set; }
    public Screen Screen { get; } = new();
    public string DataFolder { get; } = Directory.CreateTempSubdirectory("zaltedor-phone-").FullName;

    /// <summary>A new server (seed state) and a phone with no data, the app opened on it.</summary>
    public static async Task<AppSession> StartAsync()
    {
        var session = new AppSession { Server = await ServerHost.StartAsync() };
        Environment.SetEnvironmentVariable("ZALTEDOR_ENDPOINT", session.Server.Url());
        await session.BootAsync();
        return session;
    }

    /// <summary>The app's assembly of the current boot (loaded anew at each boot, so its static state starts over).</summary>
    public Assembly App { get; private set; }

    /// <summary>Opens the app (closing it first if open) as a newly started process would; the phone's data stays.</summary>
    public async Task BootAsync()
    {
        await Phone.Quit();
        Phone.DataFolder = DataFolder;
        Phone.Online = Phone.Gps = Phone.PermissionsGranted = true;
        App = new NewProcess().LoadFromAssemblyName(new AssemblyName("ZalteDor"));
        var start = typeof(Phone).GetMethod(nameof(Phone.Start)).MakeGenericMethod(App.GetType("ZalteDor.MainApplication"), App.GetType("ZalteDor.MainActivity"));
        await (Task)start.Invoke(null, null);
        Screen.Settle();
    }

    public string Text => Screen.Render();

    /// <summary>Runs phone commands (see the README) and returns the screen after them.</summary>
    public async Task<string> Do(params string[] commands)
    {
        foreach (var command in commands) await Screen.Do(command);
        return Screen.Render();
    }

    public Task<string> Tap(string text) => Do($"tap {Number(text)}");

    /// <summary>Taps the element times times in quick succession: each tap lands before the earlier ones have settled.</summary>
    public async Task<string> TapAtOnce(string text, int times = 2)
    {
        int n = Number(text);
        await Task.WhenAll(Enumerable.Range(0, times).Select(_ => Screen.Do($"tap {n}")));
        return Screen.Render();
    }
    public Task<string> Type(string field, string text) => Do($"type {Number(field)} {text}");
    public Task<string> Pick(string field, string value) => Do($"pick {Number(field)} {value}");

    /// <summary>The number of the first interactive element whose line contains text; fails the test when there is none.</summary>
    public int Number(string text)
    {
        int n = Screen.Find(text);
        Assert.True(n > 0, $"No \"{text}\" to touch on the screen:\n{Screen.Render()}");
        return n;
    }

    /// <summary>Logs in from the login page as a seed user of company DEMO (password user + "1234"); Done on the password logs in.</summary>
    public async Task<string> LogIn(string user = "ana", bool remember = false, bool manager = false, string password = null)
    {
        await Type("Host", "DEMO");
        await Type("User", user);
        if (remember) await Pick("Remember me", "on");
        if (manager) await Tap("Tap \"zalteDor\"");
        return await Type("Password", password ?? user + "1234");
    }

    /// <summary>Posts to the in-process server as a seed user of DEMO, with a login of its own whose session goes in the body.</summary>
    public async Task<HttpResponseMessage> CallServer(string user, string endpoint, object body, bool manager = false)
    {
        using var http = new HttpClient { BaseAddress = new Uri(Server.Url() + "/") };
        Task<HttpResponseMessage> Post(string path, JObject json) => http.PostAsync(path, new StringContent(json.ToString(), Encoding.UTF8, "application/json"));
        var login = JObject.Parse(await (await Post("login", JObject.FromObject(new { empresa = "DEMO", usuario = user, clave = user + "1234", options = new { manager } }))).Content.ReadAsStringAsync());
        var json = JObject.FromObject(body);
        json["sesion"] = login["sesion"];
        return await Post(endpoint, json);
    }

    public async ValueTask DisposeAsync()
    {
        await Phone.Quit();
        Screen.Dispose();
        await Server.DisposeAsync();
        try { Directory.Delete(DataFolder, true); } catch (IOException) { }
    }

    /// <summary>The assemblies whose static state is the app's (the app, its local store's mapping cache, the PDF library's
    /// font resolver), loaded anew as in a new process.</summary>
    sealed class NewProcess() : AssemblyLoadContext(null)
    {
        protected override Assembly Load(AssemblyName name) =>
            name.Name is "ZalteDor" or "SQLite-net" || name.Name.StartsWith("PdfSharpCore") || name.Name.StartsWith("MigraDocCore") ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
    }
}
