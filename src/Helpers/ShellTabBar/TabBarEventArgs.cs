/*
 * Carries the PageType of the current page to tab bar event handlers; it is set only in the
 * constructor.
 */
using ZalteDor.Helpers.Enums;

namespace ZalteDor.Helpers.ShellTabBar
{
    public class TabBarEventArgs : EventArgs
    {
        public PageType CurrentPage { get; private set; }

        public TabBarEventArgs(PageType currentPage)
        {
            CurrentPage = currentPage;
        }
    }
}
