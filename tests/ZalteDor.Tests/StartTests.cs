// The start: the app opens on the phone on its login page, or on Home after a remembered login.
using Xunit;
using ZalteDor.Tests.Harness;

namespace ZalteDor.Tests;

/// <summary>
/// Both tests start from the server's seed state and an empty phone folder.
/// </summary>
public class StartTests
{
    [Fact]
    public async Task Opens_on_the_login_page_with_its_fields()
    {
        await using var app = await AppSession.StartAsync();
        var screen = app.Text;
        Assert.StartsWith("== LoginPage", screen);
        foreach (var field in new[] { "Entry \"Host\" = \"\"", "Entry \"User\" = \"\"", "Entry \"Password\" = \"\" (password)", "CheckBox \"Remember me\" off", "Button \"Login\"" })
            Assert.Contains(field, screen);
        screen = await app.Tap("Button \"Login\"");
        // Login with empty fields stays on the page and shows exactly one toast asking for all
        // three fields, with no error line.
        Assert.StartsWith("== LoginPage", screen);
        Assert.Contains("Toast: Introduce la empresa, el usuario y la contraseña.", screen);
        Assert.Single(screen.Split('\n'), line => line.StartsWith("Toast: "));
        Assert.DoesNotContain("Error: ", screen);
    }

    [Fact]
    public async Task Opens_on_Home_after_a_remembered_login()
    {
        await using var app = await AppSession.StartAsync();
        Assert.StartsWith("== HomePage", await app.LogIn(remember: true));
        // BootAsync reloads the app but keeps the phone's data folder, so the remembered login
        // opens Home directly.
        await app.BootAsync();
        Assert.StartsWith("== HomePage", app.Text);
    }
}
