// The virtual card sent over Bluetooth to a terminal (stubs/Phone BleTerminal), the QR card, switching between
// them, and the NFC reader following the app's life.
using System.Text.RegularExpressions;
using AndroidHost;
using Xunit;
using ZalteDor.Tests.Harness;

namespace ZalteDor.Tests;

public class BleTests
{
    /// <summary>
    /// Read is what the terminal reports when it reads Ana's card; Sent and NotSent are the page's
    /// result texts.
    /// </summary>
    const string Sent = "Tarjeta enviada correctamente", NotSent = "No se ha podido enviar la tarjeta", Read = "Terminal: read card 0004512345";

    /// <summary>Ana (card 0004512345) on her virtual card page; afterwards the terminal is taken away, Bluetooth is on
    /// and the page is left, so no scan of this app outlives the test.</summary>
    static async Task OnCard(Func<AppSession, Task> job)
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn();
        Assert.StartsWith("== VirtualCardPage", await app.Tap("Tarjeta Virtual"));
        try { await job(app); }
        finally { await app.Do("terminal off", "bluetooth on", "back"); }
    }

    /// <summary>The screens after the command and after each half second more, until one shows text (or 10 s passed).</summary>
    static async Task<string> Until(AppSession app, string command, string text)
    {
        // Every screen seen is appended, so the result also holds messages shown only for a moment
        // before the text arrived.
        var seen = await app.Do(command);
        for (var end = DateTime.UtcNow.AddSeconds(10); !seen.Contains(text) && DateTime.UtcNow < end;) seen += await app.Do("wait 0.5");
        return seen;
    }

    /// <summary>
    /// Gives an empty string when the screen shows no QR barcode.
    /// </summary>
    static string Code(string screen) => Regex.Match(screen, "Barcode QrCode: \"(.*)\"").Groups[1].Value;

    [Fact]
    public Task Virtual_card_is_read_by_a_near_terminal() => OnCard(async app =>
    {
        Assert.Contains("Label: ID 0004512345", app.Text);
        // The argument is the terminal's signal level; at -45 the card must be read and the page
        // show the success text and image.
        var seen = await Until(app, "terminal -45", Read);
        Assert.Contains(Read, seen);
        Assert.Contains(Sent, seen);
        Assert.Contains("Image: check.png", seen);
    });

    [Fact]
    public Task Qr_card_shows_a_changing_code_and_becomes_the_default() => OnCard(async app =>
    {
        var screen = await app.Tap("FirstButton");
        Assert.StartsWith("== QrCodeCardPage", screen);
        // The QR value is the card number, a semicolon and 14 digits, shown with a countdown
        // percentage.
        Assert.Matches(@"^0004512345;\d{14}$", Code(screen));
        Assert.Matches(@"Progress: \d+ %", screen);
        // After 10 s the code must have changed.
        Assert.NotEqual(Code(screen), Code(await app.Do("wait 10")));
        await app.Do("back");
        // The card page chosen last becomes the one Tarjeta Virtual opens, in both directions.
        Assert.StartsWith("== QrCodeCardPage", await app.Tap("Tarjeta Virtual"));
        Assert.StartsWith("== VirtualCardPage", await app.Tap("FirstButton"));
        await app.Do("back");
        Assert.StartsWith("== VirtualCardPage", await app.Tap("Tarjeta Virtual"));
    });

    [Fact]
    public Task Nothing_is_sent_to_a_terminal_too_far_or_with_Bluetooth_off() => OnCard(async app =>
    {
        // At -60 and -54 nothing may reach the terminal within 3 s, while -53 below must be read:
        // the test places the cut-off between -54 and -53.
        foreach (var far in new[] { "terminal -60", "terminal -54" })
        {
            var seen = await app.Do(far, "wait 3");
            Assert.DoesNotContain("Terminal:", seen);
            Assert.DoesNotContain(Sent, seen);
        }
        Assert.Contains(Read, await Until(app, "terminal -53", Read));
        // With Bluetooth off, opening the card asks to switch it on, and a terminal in reach reads
        // nothing until Bluetooth returns.
        await app.Do("wait 3", "bluetooth off", "back");
        var screen = await app.Tap("Tarjeta Virtual");
        Assert.Contains("Alert \"Bluetooth\": Activa el Bluetooth", screen);
        await app.Tap("Ok");
        Assert.DoesNotContain("Terminal:", await app.Do("terminal -45", "wait 2"));
        Assert.Contains(Read, await Until(app, "bluetooth on", Read));
    });

    [Fact]
    public Task Incidence_goes_first_and_a_refused_card_shows_the_failure() => OnCard(async app =>
    {
        await app.Pick("Picker \"Incidencia\"", "2");
        // Picking entry 2 of the incidence picker must send the incidence with the card, which the
        // terminal reports as incidence 1.
        Assert.Contains(Read + " with incidence 1", await Until(app, "terminal -45", Read));
        await app.Do("wait 3");
        // Given another card number, the terminal refuses Ana's card as not enrolled, and the page
        // must show the failure text and image.
        var seen = await Until(app, "terminal -45 0004512346", "Terminal:");
        Assert.Contains("Terminal: refused: card 0004512345 not enrolled", seen);
        Assert.Contains(NotSent, seen);
        Assert.Contains("Image: close.png", seen);
    });

    [Fact]
    public Task Coming_back_to_the_app_renews_the_qr_code_and_the_nfc_reader() => OnCard(async app =>
    {
        Assert.True(Phone.NfcReaderOn);
        var code = Code(await app.Tap("FirstButton"));
        await app.Do("wait 1.5");
        // Sleep must stop the NFC reader and Wake start it again; only 2 s pass after the code is
        // read, far short of the 10 s after which the code changed in the QR test, so a new code
        // after waking comes from coming back to the app.
        await Phone.Sleep();
        Assert.False(Phone.NfcReaderOn);
        await Phone.Wake();
        Assert.True(Phone.NfcReaderOn);
        Assert.NotEqual(code, Code(await app.Do("wait 0.5")));
    });
}
