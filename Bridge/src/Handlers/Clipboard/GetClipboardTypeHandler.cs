/*
 * Classifies the current clipboard content as "filelist", "image", "audio", "text" or "unknown".
 * It checks formats in a fixed priority order, so mixed content gets a single label.
 */
using AsyncWindowsClipboard;
using MediatR;
using System.Windows.Forms;

namespace Bridge.Handlers.Clipboard;

internal sealed class GetClipboardTypeHandler : IRequestHandler<GetClipboardType, string>
{
    public Task<string> Handle(GetClipboardType request, CancellationToken cancellationToken)
    {
        return GetClipboardTypeAsync();
    }

    private static async Task<string> GetClipboardTypeAsync()
    {
        // The service is given a 200 ms timeout for its clipboard access.
        var clipboard = new WindowsClipboardService(TimeSpan.FromMilliseconds(200));

        // A file drop is reported first only when neither an image nor audio is present. Otherwise
        // the image and audio checks below take precedence.
        if (await clipboard.ContainsAsync(ClipboardDataFormat.CF_HDROP) && !System.Windows.Forms.Clipboard.ContainsImage() && !System.Windows.Forms.Clipboard.ContainsAudio())
        {
            return "filelist";
        }

        if (System.Windows.Forms.Clipboard.ContainsImage())
        {
            return "image";
        }

        if (System.Windows.Forms.Clipboard.ContainsAudio())
        {
            return "audio";
        }

        // This second file-list check uses the WinForms API, which catches drops the async check
        // above did not report.
        if (System.Windows.Forms.Clipboard.ContainsFileDropList())
        {
            return "filelist";
        }

        if (System.Windows.Forms.Clipboard.ContainsText())
        {
            return "text";
        }

        return "unknown";
    }
}
