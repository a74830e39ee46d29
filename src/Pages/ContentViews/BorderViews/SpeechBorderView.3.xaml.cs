using ZalteDor.Services.Speech.Models;

namespace ZalteDor.Pages.ContentViews.BorderViews;
public partial class SpeechBorderView : ContentView
{
}
