// Documents and signatures: browse, open, share and sign documents; draw the signature.
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;
using ZalteDor.Tests.Harness;

namespace ZalteDor.Tests;

public class DocumentsTests
{
    /// <summary>
    /// The list view marks folders with this label; the grid view does not.
    /// </summary>
    const string Folder = "Label: 〉";

    /// <summary>
    /// Returns a session already on the documents page, which the caller must dispose.
    /// </summary>
    static async Task<AppSession> Documents()
    {
        var app = await AppSession.StartAsync();
        await app.LogIn();
        Assert.StartsWith("== DocumentsPage \"Documentos\"", await app.Tap("Tap \"Documentos\""));
        return app;
    }

    /// <summary>
    /// Expects a logged-in session. One tap on the DrawingView draws a stroke, and "Firma" saves it
    /// and returns to the profile.
    /// </summary>
    static async Task<string> DrawSignature(AppSession app)
    {
        await app.Tap("Button \"ProfilePage\"");
        await app.Tap("Button \"Firma digital\"");
        await app.Tap("DrawingView");
        return await app.Tap("Button \"Firma\"");
    }

    /// <summary>Taps the list item that shows name (the numbered line above its label).</summary>
    static Task<string> Open(AppSession app, string name)
    {
        // n keeps the number of the last "[n]" line, so a label is tapped through the numbered
        // line above it. For example, "[4] …" followed by "Label: Nóminas" taps 4.
        int n = 0;
        foreach (var line in app.Text.Split('\n'))
        {
            // The item number is the text between the leading '[' and the first ']'.
            if (line.StartsWith('[')) n = int.Parse(line[1..line.IndexOf(']')]);
            else if (line == "Label: " + name) return app.Do($"tap {n}");
        }
        // When no label matches, the whole screen goes into the failure message.
        throw new Xunit.Sdk.XunitException($"No item \"{name}\" on the screen:\n{app.Text}");
    }

    /// <summary>The path of the last "Opened: kind PATH" line.</summary>
    static string Opened(string screen, string kind)
        => screen.Split('\n').Last(l => l.StartsWith($"Opened: {kind} "))[$"Opened: {kind} ".Length..];

    /// <summary>Posts to the in-process server as a seed user (a fresh login) and returns the answer.</summary>
    static async Task<JsonNode> Post(AppSession app, string user, string endpoint, object body) =>
        await (await app.CallServer(user, endpoint, body)).Content.ReadFromJsonAsync<JsonNode>();

    [Fact]
    public async Task Browses_folders_and_switches_list_and_grid()
    {
        await using var app = await Documents();
        var screen = app.Text;
        // The root breadcrumb is the bare "Documents" line.
        Assert.Contains("Label: Documents\n", screen);
        foreach (var name in new[] { "Nóminas", "Contrato_Ana.pdf", "Empresa" }) Assert.Contains("Label: " + name, screen);
        // Another user's document is not listed.
        Assert.DoesNotContain("Contrato_Luis.pdf", screen);
        Assert.Contains(Folder, screen);

        screen = await Open(app, "Nóminas");
        Assert.Contains("Label: Documents > Nóminas", screen);
        // Documents already signed show pdfsigned_icon.
        Assert.Contains("Tap \"pdfsigned_icon\"", screen);
        Assert.DoesNotContain("Contrato_Ana.pdf", screen);

        screen = await app.Do("back");
        Assert.Contains("Label: Documents\n", screen);
        Assert.Contains("Label: Contrato_Ana.pdf", screen);

        // SecondButton switches to the grid, and the view stays in grid after leaving the folder.
        await app.Tap("Tap \"SecondButton\"");
        await Open(app, "Nóminas");
        screen = await app.Do("back");
        Assert.Contains("Label: Nóminas", screen);
        Assert.DoesNotContain(Folder, screen);

        // Back from the root leaves the documents page.
        Assert.StartsWith("== HomePage", await app.Do("back"));
    }

    [Fact]
    public async Task Opens_a_document_through_the_launcher_with_the_servers_content()
    {
        await using var app = await Documents();
        await Open(app, "Empresa");
        var screen = await Open(app, "Horario_oficina.txt");
        var path = Opened(screen, "file");
        Assert.EndsWith("Horario_oficina.txt", path);
        // The launched file holds exactly the text the server serves.
        Assert.Equal("Oficina abierta de lunes a viernes de 08:00 a 22:00.", File.ReadAllText(path));
    }

    [Fact]
    public async Task Shares_a_requests_attachment_from_the_managers_requests()
    {
        await using var app = await AppSession.StartAsync();
        // luis attaches the file on the server first, so the manager's request already has it.
        var attached = await Post(app, "luis", "attach", new { id = "101", tipo = "D", adjunto = Convert.ToBase64String("Justificante de Luis"u8.ToArray()), fichero = "Justificante.txt" });
        Assert.True((bool)attached["result"]);
        // The manager logs in by typing each field.
        await app.Type("Host", "DEMO");
        await app.Type("User", "elena");
        await app.Tap("Tap \"zalteDor\"");
        await app.Type("Password", "elena1234");
        await app.Tap("Tap \"Solicitudes\"");
        Assert.Contains("Label: Justificante.txt", await app.Tap("Item \"Martín, Luis\""));
        var path = Opened(await app.Tap("Button \"Compartir\""), "share");
        // The shared file holds the same bytes that were uploaded in base64.
        Assert.Equal("Justificante de Luis", File.ReadAllText(path));
    }

    [Fact]
    public async Task Draws_saves_shows_and_deletes_the_signature()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn();
        await app.Tap("Button \"ProfilePage\"");
        Assert.StartsWith("== SignPage \"Mi Firma\"", await app.Tap("Button \"Firma digital\""));
        await app.Tap("DrawingView");
        var screen = await app.Tap("Button \"Firma\"");
        Assert.StartsWith("== ProfilePage", screen);
        // The signature is read straight from the app's SQLite file, where it is kept as a base64
        // PNG.
        using (var db = new SQLite.SQLiteConnection(Path.Combine(app.DataFolder, "files", "zaltedor.db3")))
        {
            using var png = SkiaSharp.SKBitmap.Decode(Convert.FromBase64String(db.ExecuteScalar<string>("select signature from SignatureModel")));
            Assert.Equal((300, 300), (png.Width, png.Height));
            // The drawn stroke leaves at least one pixel whose red channel is below 100.
            Assert.Contains(png.Pixels, p => p.Red < 100);
        }

        screen = await app.Tap("Button \"Firma digital\"");
        // With a stored signature the page shows the image instead of the drawing area.
        Assert.Contains("Image: StreamImageSource", screen);
        Assert.DoesNotContain("DrawingView", screen);
        Assert.Contains("Alert \"Efectivamente\"", await app.Tap("Button \"Efectivamente\""));
        // Confirming deletion clears the stored signature and brings back an empty drawing area.
        screen = await app.Tap("Borrar");
        Assert.Contains("Toast: Firma eliminada correctamente", screen);
        Assert.Contains("DrawingView (0 lines)", screen);
        Assert.Contains("Button \"Firma\"", screen);
    }

    [Fact]
    public async Task Signs_a_pending_pdf_only_with_a_stored_signature()
    {
        await using var app = await Documents();
        await Open(app, "Contrato_Ana.pdf");
        // Without a stored signature, signing is refused and the document keeps pdf_icon.
        var screen = await app.Tap("Tap \"sign_icon.png\"");
        Assert.Contains("Toast: No se puede abrir el documento porque no existe", screen);
        Assert.Contains("Tap \"pdf_icon\"", screen);

        await app.Do("back");
        await DrawSignature(app);
        await app.Tap("Button \"HomePage\"");
        await app.Tap("Tap \"Documentos\"");
        await Open(app, "Contrato_Ana.pdf");
        screen = await app.TapAtOnce("Tap \"sign_icon.png\"");
        Assert.Contains("Toast: Documento firmado correctamente.", screen);
        Assert.Contains("Tap \"pdfsigned_icon\"", screen);
        Assert.DoesNotContain("Tap \"pdf_icon\"", screen);
        var path = Opened(await Open(app, "Contrato_Ana.pdf"), "file");
        // The PDF is read as Latin1 so its bytes map one to one to characters when searching for
        // the signed-by text.
        Assert.Contains("Firmado por Garc", File.ReadAllText(path, System.Text.Encoding.Latin1));
    }

    [Fact]
    public async Task Opens_signed_and_company_pdfs_at_once_and_pending_ones_from_the_sheet()
    {
        await using var app = await Documents();
        await Open(app, "Nóminas");
        Assert.EndsWith("Nomina_enero.pdf", Opened(await Open(app, "Nomina_enero.pdf"), "file"));
        await app.Do("back");
        await Open(app, "Empresa");
        Assert.EndsWith("Manual_del_empleado.pdf", Opened(await Open(app, "Manual_del_empleado.pdf"), "file"));
        await app.Do("back");

        var screen = await Open(app, "Contrato_Ana.pdf");
        // A pending PDF opens the sheet rather than the file.
        Assert.DoesNotContain("Opened:", screen);
        Assert.Contains("Label: Firmar", screen);
        screen = await app.TapAtOnce("Tap \"openfile_icon.png\"");
        Assert.EndsWith("Contrato_Ana.pdf", Opened(screen, "file"));
        Assert.DoesNotContain("Label: Firmar", screen);
    }

    [Fact]
    public async Task Reports_a_signature_the_server_refuses()
    {
        await using var app = await Documents();
        await app.Do("back");
        await DrawSignature(app);
        await app.Tap("Button \"HomePage\"");
        await app.Tap("Tap \"Documentos\"");
        await Open(app, "Contrato_Ana.pdf");
        // The document is signed on the server first, so the app's own sign request later is
        // refused.
        var signed = await Post(app, "ana", "signDoc", new { sign = new { id = "3", tipo = "E", doc = "3", signature = "AAAA" } });
        Assert.True((bool)signed["resultado"]);
        var screen = await app.Tap("Tap \"sign_icon.png\"");
        Assert.Contains("Toast: Error genérico. Inténtelo de nuevo más tarde", screen);
        Assert.DoesNotContain("firmado correctamente", screen);
    }

    [Fact]
    public async Task A_restart_drops_downloads_and_keeps_the_view_and_the_next_user_sees_own_documents()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn(remember: true);
        await app.Tap("Tap \"Documentos\"");
        await Open(app, "Empresa");
        // The cache folder is where the downloaded file was written.
        var cache = Path.GetDirectoryName(Opened(await Open(app, "Horario_oficina.txt"), "file"));
        await app.Tap("Tap \"SecondButton\"");

        await app.BootAsync();
        Assert.StartsWith("== HomePage", app.Text);
        // The restart deletes downloads while keeping the grid view chosen before.
        Assert.False(Directory.Exists(cache));
        var screen = await app.Tap("Tap \"Documentos\"");
        Assert.Contains("Label: Empresa", screen);
        Assert.DoesNotContain(Folder, screen);

        await app.Do("back");
        await app.Tap("Button \"SettingsPage\"");
        // After switching account, only luis's documents are listed.
        await app.Tap("Cambiar de cuenta");
        await app.LogIn("luis");
        screen = await app.Tap("Tap \"Documentos\"");
        Assert.Contains("Label: Contrato_Luis.pdf", screen);
        Assert.DoesNotContain("Contrato_Ana.pdf", screen);
    }
}
