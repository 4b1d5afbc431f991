/*
 * Tests the SendToast handler through the shared bridge. ShownToast captures what the handler
 * writes to Console.Error by swapping in a StringWriter for one call, then returns that text so
 * each test can check the toast XML it contains.
 */
using Xunit;

namespace Bridge.Tests;

public sealed class ToastTests
{
    private static string ShownToast(object data)
    {
        var error = Console.Error;
        var shown = new StringWriter();
        Console.SetError(shown);
        try
        {
            Assert.True((bool)Wire.Answer("SendToast", data));
        }
        finally
        {
            // Restoring in finally means a failing assert can't leave later tests writing into
            // this writer.
            Console.SetError(error);
        }

        return shown.ToString();
    }

    [Fact]
    public void SendToastShowsHeaderMessageAndIcon()
    {
        var toast = ShownToast(new { header = "Scan klaar", message = "2 pagina's", icon = "icon.png" });

        Assert.Contains("<text id=\"1\">Scan klaar</text><text id=\"2\">2 pagina's</text>", toast);
        // The icon is expected as a file URI of its full path, resolved against the current
        // directory.
        Assert.Contains($"src=\"file:///{Path.GetFullPath("icon.png")}\"", toast);
    }

    [Fact]
    public void AMissingHeaderMessageOrIconLeavesThatPartEmpty()
    {
        // A missing icon gives an empty src, and a missing message gives an empty second text
        // element.
        Assert.Contains("<image id=\"1\" src=\"\" /><text id=\"1\">Header</text><text id=\"2\"></text>", ShownToast(new { header = "Header" }));
        Assert.Contains("<text id=\"1\"></text><text id=\"2\">Message</text>", ShownToast(new { message = "Message" }));
    }
}
