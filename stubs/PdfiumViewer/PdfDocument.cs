// Stand-in for the PdfiumViewer package, which no registry serves here and whose pdfium is
// Windows-only: the members that PrintPdfHandler calls. Poppler's pdftoppm renders the pages.
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;

namespace PdfiumViewer;

public sealed class PdfDocument : IDisposable
{
    private readonly string _folder;
    private readonly string[] _pages;

    private PdfDocument(string folder, string[] pages)
    {
        _folder = folder;
        _pages = pages;
    }

    /// <summary>
    /// Keeps the PDF in a folder of its own and renders each of its pages there as a PNG image.
    /// </summary>
    public static PdfDocument Load(Stream stream)
    {
        var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        var file = Path.Combine(folder, "document.pdf");
        using (var copy = File.Create(file))
        {
            stream.CopyTo(copy);
        }

        using var process = Process.Start(new ProcessStartInfo("pdftoppm", $"-r 150 -png \"{file}\" \"{Path.Combine(folder, "page")}\"") { UseShellExecute = false });
        process.WaitForExit();
        if (process.ExitCode != 0)
        {
            Directory.Delete(folder, true);
            throw new IOException($"pdftoppm could not render the PDF (exit code {process.ExitCode}).");
        }

        var pages = Directory.GetFiles(folder, "page-*.png").OrderBy((x) => x, StringComparer.Ordinal).ToArray();

        return new PdfDocument(folder, pages);
    }

    /// <summary>
    /// Prints one page of the PDF per printed page, until the last.
    /// </summary>
    public PrintDocument CreatePrintDocument()
    {
        var printDocument = new PrintDocument();
        var index = 0;
        printDocument.BeginPrint += (_, _) => index = 0;
        printDocument.PrintPage += (_, e) =>
        {
            using (var page = Image.FromFile(_pages[index]))
            {
                e.Graphics.DrawImage(page, e.PageBounds);
            }

            e.HasMorePages = ++index < _pages.Length;
        };

        return printDocument;
    }

    public void Dispose()
    {
        Directory.Delete(_folder, true);
    }
}
