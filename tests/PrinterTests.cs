/*
 * Sends print and printer requests through Wire to a CUPS queue named PDF, whose jobs land as PDF
 * files in the user's PDF folder. Printed runs a print action and polls that folder until the
 * expected number of new PDFs is there and lpstat lists no job, then hands those files on for
 * checks such as a page count from pdfinfo or a pixel colour from pdftoppm. Picture makes the
 * solid-colour PNG inputs, and the error tests compare the Dutch messages the handlers answer.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Bridge.Tests;

public sealed class PrinterTests
{
    private const string UnknownError = "Een onbekende fout is opgetreden tijdens het printen";

    private static readonly string PdfFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");

    /// <summary>
    /// Runs the print and answers the PDFs that CUPS made of it, once its queue is empty.
    /// </summary>
    private static string[] Printed(Action print, int count = 1)
    {
        // Created so the listing before the print works even when no job has written there yet.
        Directory.CreateDirectory(PdfFolder);
        // Files from earlier tests are in this listing, so only files new since the print are
        // counted.
        var before = Directory.GetFiles(PdfFolder, "*.pdf");
        print();

        var added = new string[0];
        // Sleeps 500 ms before each look, at most 120 times, about a minute; it goes on while
        // fewer than count new files exist or lpstat -o still lists a job, so a PDF still being
        // written is waited out.
        for (var attempt = 0; attempt < 120 && (added.Length < count || Wire.Run("lpstat", "-o").Trim() != ""); attempt++)
        {
            Thread.Sleep(500);
            added = Directory.GetFiles(PdfFolder, "*.pdf").Except(before).ToArray();
        }

        // Exactly count new files are needed; a stray extra PDF fails as well.
        Assert.Equal(count, added.Length);

        return added;
    }

    private static int Pages(string pdf)
    {
        // pdfinfo prints a line such as "Pages:          2"; the six characters of "Pages:" are
        // cut off and the trimmed rest, 2, is parsed.
        return int.Parse(Wire.Run("pdfinfo", $"\"{pdf}\"").Split('\n').First((x) => x.StartsWith("Pages:")).Substring(6).Trim());
    }

    private static string Picture(Color color)
    {
        // A random name in the temp folder keeps pictures of parallel or repeated tests apart.
        var file = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}.png");
        using var bitmap = new Bitmap(200, 100);
        using (var graphics = Graphics.FromImage(bitmap))
        {
            graphics.Clear(color);
        }

        bitmap.Save(file, ImageFormat.Png);

        return file;
    }

    [Fact]
    public void PrinterListAnswersThePdfPrinter()
    {
        var answer = Wire.Answer("PrinterList");

        Assert.True((bool)answer["ok"]);
        Assert.Contains("PDF", answer["printers"].Values<string>());
    }

    [Fact]
    public void GetCurrentPrinterAnswersTheDefault()
    {
        Assert.Equal("PDF", (string)Wire.Answer("GetCurrentPrinter"));
    }

    [Fact]
    public void GetPrinterInfoAnswersTheQueuesState()
    {
        // The name is sent as "pdf" while the queue is "PDF", so this checks that the lookup
        // ignores case.
        var answer = Wire.Answer("GetPrinterInfo", new { printerName = "pdf" });

        Assert.Equal("PDF", (string)answer["description"]);
        Assert.Equal("cups-pdf:/", (string)answer["portName"]);
        // 3 and 2 are what the printer-info stub gives a queue whose printer-state is neither 4
        // nor 5 and whose printer-state-reasons is none.
        Assert.Equal(3, (int)answer["extendedPrinterStatus"]);
        Assert.Equal(2, (int)answer["detectedErrorState"]);
        Assert.False((bool)answer["workOffline"]);
        Assert.False((bool)answer["network"]);
        // An unknown printer answers an empty JSON object.
        Assert.Equal("{}", Wire.Send("{\"handler\":\"GetPrinterInfo\",\"data\":{\"printerName\":\"Unknown\"}}"));
    }

    [Fact]
    public void PrintImagePrintsThePicture()
    {
        var pdf = Printed(() => Wire.Answer("PrintImage", new { file = Picture(Color.Red), printerName = "PDF" })).Single();

        var page = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        // With -singlefile pdftoppm renders only the first page and writes it as page.png, with no
        // page number in the name.
        Wire.Run("pdftoppm", $"-r 20 -png -singlefile \"{pdf}\" \"{page}\"");
        using var bitmap = new Bitmap($"{page}.png");
        // A pixel at the middle of the width, 5 pixels from the top, must be strongly red; the
        // pixel text is the failure message.
        var pixel = bitmap.GetPixel(bitmap.Width / 2, 5);
        Assert.True(pixel.R > 200 && pixel.G < 60 && pixel.B < 60, pixel.ToString());
    }

    [Fact]
    public void PrintFilePrintsAnImage()
    {
        Printed(() => Assert.True((bool)Wire.Answer("PrintFile", new { fileName = Picture(Color.Blue), printerName = "PDF" })["ok"]));
    }

    [Fact]
    public void PrintImageLabelPrintsAPagePerFile()
    {
        var fileList = Path.GetTempFileName();
        // Each picture's bytes go base64 inside a file element of a files document, the form
        // PrintImageLabel reads from the fileList path.
        var files = new[] { Picture(Color.Red), Picture(Color.Blue) }.Select((x) => $"<file>{Convert.ToBase64String(File.ReadAllBytes(x))}</file>");
        File.WriteAllText(fileList, $"<files>{string.Concat(files)}</files>");

        // Two files must give two PDFs, one label each.
        Printed(() => Assert.True((bool)Wire.Answer("PrintImageLabel", new { printerName = "PDF", width = 400, height = 200, fileList })["isOk"]), 2);
        // The handler deletes the file list once it has printed.
        Assert.False(File.Exists(fileList));
    }

    [Fact]
    public void PrintImageLabelErrors()
    {
        Assert.Equal("Geen bestanden gevonden om te printen", (string)Wire.Answer("PrintImageLabel", new { printerName = "PDF" })["message"]);

        var fileList = Path.GetTempFileName();
        File.WriteAllText(fileList, "<labels/>");
        // A root other than files answers the wrong-format message.
        Assert.Equal("Het formaat van de bestanden was niet correct", (string)Wire.Answer("PrintImageLabel", new { printerName = "PDF", fileList })["message"]);

        File.WriteAllText(fileList, $"<files><file>{Convert.ToBase64String(File.ReadAllBytes(Picture(Color.Red)))}</file></files>");
        // Only the start is compared, since the unknown-error message may go on with details.
        Assert.StartsWith(UnknownError, (string)Wire.Answer("PrintImageLabel", new { printerName = "Unknown", fileList })["message"]);
    }

    [Fact]
    public void PrintPdfPrintsEveryPage()
    {
        // The test PDF is copied to the data folder beside the test binaries; both its pages must
        // reach one printed PDF.
        var pdf = Printed(() => Assert.True((bool)Wire.Answer("PrintPdf", new { file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "two-pages.pdf"), printerName = "PDF", paperName = "A4", copies = 1 })["isOk"])).Single();

        Assert.Equal(2, Pages(pdf));
    }

    [Fact]
    public void PrintPdfErrors()
    {
        var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "two-pages.pdf");

        // Missing file, missing printer and unknown printer each answer their own message.
        Assert.Equal("Er is geen bestand mee gegeven om af te drukken als een PDF", (string)Wire.Answer("PrintPdf", new { printerName = "PDF" })["message"]);
        Assert.Equal("Er dient een printer gekozen te zijn bij het juiste sjabloon, zie printer instellingen", (string)Wire.Answer("PrintPdf", new { file })["message"]);
        Assert.StartsWith(UnknownError, (string)Wire.Answer("PrintPdf", new { file, printerName = "Unknown" })["message"]);
    }
}
