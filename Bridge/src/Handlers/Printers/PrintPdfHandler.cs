/*
 * Prints a PDF file through PdfiumViewer on a required printer, with zero margins, an optional
 * paper name and a copy count. Errors are logged and returned as a PrintPdfResult with a Dutch
 * message.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PdfiumViewer;
using Serilog;

namespace Bridge.Handlers.Printers;

internal sealed class PrintPdfHandler : MediatR.IRequestHandler<PrintPdf, PrintPdfResult> {
    private readonly ILogger _logger;

    public PrintPdfHandler(ILogger logger) {
        _logger = logger;
    }

    public async Task<PrintPdfResult> Handle(PrintPdf request, CancellationToken ct) {
        try {
            if (string.IsNullOrEmpty(request.File)) {
                return PrintPdfResult.Error("Er is geen bestand mee gegeven om af te drukken als een PDF");
            }

            using var file = File.OpenRead(request.File);
            using var stream = new MemoryStream();
            await file.CopyToAsync(stream, ct);
            // The copy above moves the file position to the end, so the file is rewound before
            // PdfDocument reads it.
            file.Seek(0, SeekOrigin.Begin);

            using var document = PdfDocument.Load(file);
            using var printDocument = document.CreatePrintDocument();

            // The printer check comes after the PDF is loaded, so an unreadable file is reported
            // as an unknown error even when no printer is given.
            if (string.IsNullOrEmpty(request.PrinterName)) {
                return PrintPdfResult.Error("Er dient een printer gekozen te zijn bij het juiste sjabloon, zie printer instellingen");
            }

            // Printer settings are assigned first because the page settings are built from them.
            printDocument.PrinterSettings = GetPrinterSettings(request);
            printDocument.DefaultPageSettings = GetPageSettings(request, printDocument.PrinterSettings);
            
            printDocument.Print();
                
            return PrintPdfResult.Success();
        } catch (InvalidPrinterException e) {
            _logger.Error(e, "The selected printer could not be accessed");

            var printer = request.PrinterName ?? "Standaard";

            return PrintPdfResult.Error($"De printer {printer} is niet gevonden, controleer of de printer benaderbaar is");
        } catch (Exception e) {
            _logger.Error(e, "An error occured while printing a document to PDF");
            
            return PrintPdfResult.Error("Een onbekende fout is opgetreden tijdens het printen, neem contact op met de applicatie beheerder");
        }
    }

    /// <summary>
    /// Starts from the printer's defaults with all margins at zero. The first paper size whose name
    /// equals PaperName exactly replaces the default, and a null or unknown name keeps the
    /// printer's own size.
    /// </summary>
    private static PageSettings GetPageSettings(PrintPdf request, PrinterSettings printerSettings) {
        var pageSettings = new PageSettings(printerSettings) {
            Margins = new Margins(0, 0, 0, 0)
        };

        foreach (PaperSize paperSize in printerSettings.PaperSizes) {
            if (paperSize.PaperName != request.PaperName) {
                continue;
            }

            pageSettings.PaperSize = paperSize;
            
            break;
        }

        return pageSettings;
    }

    private static PrinterSettings GetPrinterSettings(PrintPdf request) {
        return new PrinterSettings {
            Copies = request.Copies,
            PrinterName = request.PrinterName ?? ""
        };
    }
}
