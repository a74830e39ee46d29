/*
 * Uses only the Hours component, so whole days are dropped: 26 hours gives "02:00".
 */
namespace ZalteDor.Helpers.Extensions
{
    public static class TimeSpanExtensions
    {
        public static string ToHHmmString(this TimeSpan timeSpan)
        {
            return $"{timeSpan.Hours:D2}:{timeSpan.Minutes:D2}";
        }
    }
}
