using ZalteDor.Pages.Views.Base;

namespace ZalteDor.Helpers.Extensions
{
    public static class TaskAppExtensions
    {
        private static bool isLoading = false;

        /// <summary>
        /// The flag is one static shared by every caller. While a call is pending, later calls
        /// return at once without awaiting their task.
        /// </summary>
        public static async Task RunSafelyWithLoading(this Task action)
        {
            if (isLoading) return; // Si ya está cargando, no hacemos nada

            isLoading = true;

            try
            {
                await action;
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and not rethrown, so callers continue as if it
                // succeeded.
                BaseContentPage.ShowMessage(ex.Message);
            }
            finally
            {
                isLoading = false; // Restablece el flag incluso si hay errores
            }
        }
    }
}
