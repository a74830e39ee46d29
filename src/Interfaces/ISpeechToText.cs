/*
 * Speech recognition contract in which Listen sends partial text to the progress callback, returns
 * the final text and can be cancelled.
 */
using System.Globalization;

namespace ZalteDor.Interfaces;

public interface ISpeechToText
{
    Task<string> Listen(CultureInfo culture, IProgress<string> recognitionResult, CancellationToken cancellationToken);

    /// <summary>
    /// Permissions are requested through their own call.
    /// </summary>
    Task<bool> RequestPermissions();
}
