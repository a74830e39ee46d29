/*
 * A content view dialog that hides itself and sets its vertical translation to 1200 when either
 * its back button or its tap gesture fires.
 */
using Microsoft.Maui.Controls;

namespace ZalteDor.Pages.ContentViews.Dialogs;

public partial class WhatsNewDialog : ContentView
{
    public WhatsNewDialog()
    {
        InitializeComponent();
    }

    private void GoBackButton_Clicked(object sender, System.EventArgs e)
    {
        this.IsVisible = false;
        this.TranslationY = 1200;
    }

    /// <summary>
    /// Repeats the back button's steps, so any change to closing must be made in both handlers.
    /// </summary>
    private void TapGestureRecognizer_Tapped(object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        this.IsVisible = false;
        this.TranslationY = 1200;
    }

}
