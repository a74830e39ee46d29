namespace ZalteDor.Pages.ViewControls;

/// <summary>
/// Root grid of the login form; the page sets its rows when the keyboard shows or hides.
/// </summary>
public class KeyboardGrid : Grid
{
}
