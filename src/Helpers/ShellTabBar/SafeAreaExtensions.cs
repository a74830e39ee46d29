/*
 * Returns a zero Thickness for any window; the window is never read.
 */
namespace ZalteDor.Helpers.ShellTabBar
{
    public static class SafeAreaExtensions
    {
        public static Thickness GetSafeAreaInsets(this Window window)
        {
            return new(0);
        }
    }
}
