/*
 * Answers the file-list request in two steps: it first asks the async clipboard service, with a
 * 200 millisecond timeout, whether a file drop is present, and only then reads the drop list
 * through the Windows Forms clipboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AsyncWindowsClipboard;
using WindowsClipboard = System.Windows.Forms.Clipboard;

namespace Bridge.Handlers.Clipboard {
    /// <summary>
    /// Response is an array of file paths, or an empty array when there were none.
    /// </summary>
    internal sealed class GetClipboardFileListHandler : MediatR.IRequestHandler<GetClipboardFileList, string[]> {
        public async Task<string[]> Handle(GetClipboardFileList request, CancellationToken cancellationToken) {
            var clipboard = new WindowsClipboardService(TimeSpan.FromMilliseconds(200));
            var containsFiles = await clipboard.ContainsAsync(ClipboardDataFormat.FileDrop);

            if (!containsFiles) {
                return Array.Empty<string>();
            }

            var files = new List<string>();

            // Null or empty entries in the drop list are skipped, so the result holds only
            // non-empty paths and may still be empty.
            foreach (var file in WindowsClipboard.GetFileDropList()) {
                if (!string.IsNullOrEmpty(file)) {
                    files.Add(file);
                }
            }

            return files.ToArray();
        }
    }
}
