namespace ZalteDor.Pages.ViewModels.ContentViews.BorderViews;

/// <summary>
/// The voice panel's binding context: the panel fills its sections itself (SpeechBorderView.Set),
/// so there is nothing to bind at panel level.
/// </summary>
public class SpeechBorderViewModel
{
}
