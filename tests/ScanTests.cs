using System.Diagnostics;
using System.Drawing;
using Bridge.Handlers.Printers;
using Bridge.Scanner;
using Serilog;
using ScannerEntry = Bridge.Scanner.Scanner;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Bridge.Tests;

public sealed class ScanTests
{

    // xdotool words that find the dialog, and where its buttons are inside it. A key is held from
    // before the search (after it, xdotool would send it to the dialog alone) until Scan lets go.
    private const string Dialog = "search --sync --onlyvisible --name \"Kies een methode\" sleep 0.5";
    private const string Yes = "mousemove --window %1 102 121 click 1";
    private const string No = "mousemove --window %1 196 121 click 1";
    private const string Cancel = "mousemove --window %1 325 121 click 1";

    /// <summary>
    /// Sends a Scan while xdotool, started first, answers its dialog as a person would; answers
    /// the scanned pages, and whether the dialog was shown.
    /// </summary>
    private static (string[] Pages, bool Asked) Scan(string xdotool)
    {
        // The last dialog may still be on the screen for a moment after it was answered.
        for (var attempt = 0; attempt < 40 && Wire.Run("xdotool", "search --onlyvisible --name \"Kies een methode\"") != ""; attempt++)
        {
            Thread.Sleep(250);
        }

        using var person = Process.Start(new ProcessStartInfo("timeout", $"20 xdotool {xdotool}") { UseShellExecute = false });
        Thread.Sleep(500);
        var pages = Wire.Answer("Scan", new { dpi = 150, width = 8.5, height = 11 }).Values<string>().ToArray();
        person.WaitForExit();
        Wire.Run("xdotool", "keyup ctrl shift");

        return (pages, person.ExitCode == 0);
    }

    private static Size SizeOf(string path)
    {
        using var image = Image.FromFile(path);

        return image.Size;
    }

    private static void AssertSize(int width, int height, string path)
    {
        var size = SizeOf(path);
        Assert.InRange(size.Width, width - 1, width + 1);
        Assert.InRange(size.Height, height - 1, height + 1);
    }

    [Fact]
    public void ScanAnsweredYesGivesOneFlatbedPage()
    {
        var (pages, asked) = Scan($"{Dialog} {Yes}");

        Assert.True(asked);
        var page = Assert.Single(pages);
        AssertSize(1267, 1642, page);
        // The page is saved as the JPEG that its name says.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(page).Take(2));
    }

    [Fact]
    public void ControlRemembersTheSourceShiftAsksAgainCancelAnswersNothing()
    {
        var remembered = typeof(ScanHandler).GetField("_rememberedScanSource", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        Environment.SetEnvironmentVariable("SCANNER_FEEDER_SHEETS", "2");
        try
        {
            Assert.Empty(Scan($"{Dialog} {Cancel}").Pages);
            Assert.Equal(2, Scan($"keydown ctrl {Dialog} {No} sleep 1").Pages.Length);

            var (pages, asked) = Scan($"{Dialog} {Cancel}");
            Assert.False(asked);
            Assert.Equal(2, pages.Length);

            (pages, asked) = Scan($"keydown shift {Dialog} {Yes}");
            Assert.True(asked);
            Assert.Single(pages);
        }
        finally
        {
            Environment.SetEnvironmentVariable("SCANNER_FEEDER_SHEETS", null);
            remembered.SetValue(null, ScanSources.Unknown);
        }
    }

    [Fact]
    public void WiaScannerTakesSizesFromTheMatchingScannerElseTheDefaults()
    {
        var scanner = new WiaScanner(new LoggerConfiguration().CreateLogger());
        var entries = new[] { new ScannerEntry { DeviceId = "other", Dpi = 300, Width = 2, Height = 2 } };

        AssertSize(395, 495, scanner.Scan(entries.Append(new ScannerEntry { DeviceId = "scanner-0", Dpi = 100, Width = 4, Height = 5 }).ToArray(), false, 150, 8.5, 11).Single());
        AssertSize(1095, 1565, scanner.Scan(entries, false, 100, 0, 0).Single());
    }

    [Fact]
    public void WiaScannerFeederGivesPagesUntilItsSheetsRunOut()
    {
        Environment.SetEnvironmentVariable("SCANNER_FEEDER_SHEETS", "3");
        try
        {
            Assert.Equal(3, new WiaScanner(new LoggerConfiguration().CreateLogger()).Scan(new ScannerEntry[0], true, 100, 1, 1).Length);
        }
        finally
        {
            Environment.SetEnvironmentVariable("SCANNER_FEEDER_SHEETS", null);
        }
    }
}
