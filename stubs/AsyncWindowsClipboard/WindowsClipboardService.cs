// Stand-in for the AsyncWindowsClipboard package, which no registry serves here: the members that
// the clipboard handlers call, handing the question on to the Windows Forms clipboard.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AsyncWindowsClipboard;

public sealed class ClipboardDataFormat
{
    /// <summary>
    /// The Windows file-drop list; CF_HDROP is its clipboard format's other name.
    /// </summary>
    public static readonly ClipboardDataFormat FileDrop = new(DataFormats.FileDrop);

    public static readonly ClipboardDataFormat CF_HDROP = FileDrop;

    private ClipboardDataFormat(string name)
    {
        Name = name;
    }

    internal string Name { get; }
}

public sealed class WindowsClipboardService
{
    private readonly TimeSpan _timeout;

    /// <param name="timeout">How long a busy clipboard is waited for.</param>
    public WindowsClipboardService(TimeSpan timeout)
    {
        _timeout = timeout;
    }

    public async Task<bool> ContainsAsync(ClipboardDataFormat format)
    {
        var deadline = DateTime.UtcNow + _timeout;
        while (true)
        {
            try
            {
                return Clipboard.ContainsData(format.Name);
            }
            catch (ExternalException) when (DateTime.UtcNow < deadline)
            {
                await Task.Delay(10);
            }
        }
    }
}
