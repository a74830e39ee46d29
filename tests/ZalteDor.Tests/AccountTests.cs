// Core and account: login, biometrics, forced password change, profile and settings, the linked manager account,
// the tab bar; and the login rules they rest on (offline login, cards by rights).
using Xunit;
using ZalteDor.Tests.Harness;

namespace ZalteDor.Tests;

/// <summary>
/// Every test starts an AppSession of its own and disposes of it through await using when the test
/// ends; each step returns the screen as text, which the assertions search.
/// </summary>
public class AccountTests
{
    [Fact]
    public async Task Login_is_refused_with_a_wrong_password_and_opens_Home_with_the_cards_and_tab_bar()
    {
        await using var app = await AppSession.StartAsync();
        // LogIn given only a password keeps its default user, so this is the same account that the
        // correct login below opens.
        var screen = await app.LogIn(password: "wrong");
        // A refused login must leave LoginPage as the screen's first line and show the error
        // toast.
        Assert.StartsWith("== LoginPage", screen);
        Assert.Contains("Toast: Incorrect username or password", screen);

        screen = await app.LogIn();
        Assert.StartsWith("== HomePage", screen);
        // Home must hold each card as a Tap item; the settings entry is checked as a Button
        // instead.
        foreach (var card in new[] { "Tap \"Fichar\"", "Tap \"Fichajes\"", "Tap \"Calendario\"", "Tap \"Tarjeta Virtual\"", "Tap \"Planificaciones\"", "Tap \"Documentos\"", "Button \"SettingsPage\"" })
            Assert.Contains(card, screen);
    }

    [Fact]
    public async Task Cards_follow_the_users_rights()
    {
        await using var app = await AppSession.StartAsync();
        // The test expects marta to get Fichar but neither the virtual card nor the team card: its
        // case of cards chosen by the user's rights.
        var screen = await app.LogIn("marta");
        Assert.Contains("Tap \"Fichar\"", screen);
        Assert.DoesNotContain("Tarjeta Virtual", screen);
        Assert.DoesNotContain("myTeam", screen);
    }

    [Fact]
    public async Task Biometrics_switched_on_in_Settings_guard_the_next_login()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn();
        await app.Tap("SettingsPage");
        // Tapping the Biometría row asks for a fingerprint first, and only the "accept" answer to
        // that prompt turns the switch on.
        var screen = await app.Tap("Tap \"Biometría\"");
        Assert.Contains("Fingerprint \"Biometrics\"", screen);
        Assert.Contains("Switch \"Biometría\" on", await app.Tap("accept"));

        await app.Tap("Cambiar de cuenta");
        // After switching account, the Login button alone raises the fingerprint prompt, with no
        // user or password typed.
        screen = await app.Tap("Button \"Login\"");
        Assert.Contains("Fingerprint \"Biometrics\"", screen);
        // A refused fingerprint must fall back to LoginPage with a toast; the retry below,
        // accepted, must reach Home.
        screen = await app.Tap("refuse");
        Assert.StartsWith("== LoginPage", screen);
        Assert.Contains("Toast: No se ha reconocido al usuario.", screen);

        await app.Tap("Button \"Login\"");
        Assert.StartsWith("== HomePage", await app.Tap("accept"));
    }

    [Fact]
    public async Task A_user_who_must_change_password_logs_in_next_with_the_new_one()
    {
        await using var app = await AppSession.StartAsync();
        var screen = await app.LogIn("pablo", password: "cambiame");
        Assert.StartsWith("== ChangePasswordPage", screen);

        await app.Type("Entry \"Contraseña actual\"", "cambiame");
        await app.Type("Entry \"Nueva contraseña\"", "nueva99");
        // No submit tap follows: the test expects the mismatch toast, and then the change itself,
        // as soon as the repeat field is typed.
        screen = await app.Type("Repite la nueva contraseña", "nueva98");
        Assert.Contains("Toast: Las contraseñas nuevas no coinciden.", screen);
        screen = await app.Type("Repite la nueva contraseña", "nueva99");
        Assert.Contains("Toast: Contraseña cambiada correctamente.", screen);

        // The server must reject the old password and accept the new one, so the change reached
        // the server and not only the phone.
        Assert.Contains("Toast: Incorrect username or password", await app.LogIn("pablo", password: "cambiame"));
        Assert.StartsWith("== HomePage", await app.LogIn("pablo", password: "nueva99"));
    }

    [Fact]
    public async Task Profile_and_settings_show_the_user_open_links_and_log_out()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn();
        var screen = await app.Tap("ProfilePage");
        Assert.StartsWith("== ProfilePage", screen);
        // The profile must show the user's name, card number, company and a right.
        Assert.Contains("Label: García, Ana", screen);
        Assert.Contains("Label: 0004512345", screen);
        Assert.Contains("Label: Empresa / DEMO", screen);
        Assert.Contains("Label: PERMISO FICHAJES", screen);

        await app.Tap("SettingsPage");
        // One tap must turn the switch on; Ayuda must open the browser and the star a rating
        // prompt.
        Assert.Contains("Switch \"Fichaje rapido\" on", await app.Tap("Tap \"Fichaje rapido\""));
        Assert.Contains("Opened: browser https://", await app.Tap("Tap \"Ayuda\""));
        Assert.Contains("Rating: ", await app.Tap("⭐"));
        screen = await app.Tap("Ultimas noticias");
        Assert.Contains("Label: Whats new v 1.3.35", screen);
        await app.Tap("Entendido");

        // The fast clocking setting switched on above must now appear as a button on Home.
        Assert.Contains("Button \"Fichaje rapido\"", await app.Tap("HomePage"));
        await app.Tap("SettingsPage");
        // Cambiar de cuenta logs out straight to LoginPage.
        Assert.StartsWith("== LoginPage", await app.Tap("Cambiar de cuenta"));
    }

    [Fact]
    public async Task Card_order_is_saved_and_used_on_Home()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn();
        await app.Tap("SettingsPage");
        await app.Tap("Ordenar botones");
        await app.Tap("Tap \"Documentos\"");
        var screen = await app.Tap("Tap \"Fichar\"");
        // In ordering mode, tapping Documentos and then Fichar must put Documentos ahead; the
        // whole screen is the message shown when the check fails.
        Assert.True(screen.IndexOf("\"Documentos\"") < screen.IndexOf("\"Fichar\""), screen);

        await app.Do("back");
        screen = await app.Tap("HomePage");
        // The order must survive leaving the page, and Home must then list Documentos before
        // Fichar.
        Assert.True(screen.IndexOf("Tap \"Documentos\"") < screen.IndexOf("Tap \"Fichar\""), screen);
    }

    [Fact]
    public async Task A_linked_manager_account_puts_the_team_card_on_Home()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn();
        await app.Tap("SettingsPage");
        await app.Tap("Acceso a Mi Equipo");
        await app.Type("User", "elena");
        await app.Type("Password", "wrong");
        // A wrong manager password is refused with a toast; the right one is then typed into the
        // same field.
        Assert.Contains("Toast: El usuario no coincide o no existe", await app.Tap("Continuar"));

        await app.Type("Password", "elena1234");
        Assert.Contains("Toast: Verificación de usuario correcta.", await app.Tap("Continuar"));
        // The manager's password is kept in secure storage, not in the plain preferences.
        Assert.DoesNotContain("elena1234", File.ReadAllText(Directory.GetFiles(Path.Combine(app.DataFolder, "shared_prefs"), "*_preferences.json").Single()));
        // With the linked manager verified, Home gains the team card and a Valores label.
        var screen = await app.Tap("HomePage");
        Assert.Contains("Tap \"myTeam\"", screen);
        Assert.Contains("Label: Valores", screen);
    }

    [Fact]
    public async Task Offline_login_takes_the_stored_user_only_with_the_offline_right()
    {
        await using var app = await AppSession.StartAsync();
        await app.LogIn("marta");
        await app.Tap("SettingsPage");
        await app.Tap("Cambiar de cuenta");
        await app.Do("net off");
        // marta lacks the offline right, so her offline login is refused; ana is refused because
        // marta, not she, logged in last on this device.
        Assert.Contains("Toast: No tienes permiso para acceder sin conexión a Internet.", await app.LogIn("marta"));
        Assert.Contains("Toast: El usuario no coincide con el último usuario conectado en este dispositivo.", await app.LogIn("ana"));

        await app.Do("net on");
        // Once ana logs in online she is the stored user, and the same login offline must then
        // reach Home.
        await app.LogIn();
        await app.Tap("SettingsPage");
        await app.Tap("Cambiar de cuenta");
        await app.Do("net off");
        Assert.StartsWith("== HomePage", await app.LogIn());
    }
}
