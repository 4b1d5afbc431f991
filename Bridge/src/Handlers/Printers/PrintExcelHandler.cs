/*
 * Prints an Excel file by opening Excel and the workbook, optionally selecting a printer and
 * printing. Whatever was opened is then closed in the finally. Failures come back as a
 * PrintExcelResult with a Dutch message rather than an exception, and printer-access errors are
 * reported separately from other errors.
 */
using System;
using System.Drawing.Printing;
using System.Threading;
using System.Threading.Tasks;
using Bridge.Office;
using Serilog;

namespace Bridge.Handlers.Printers; 

internal sealed class PrintExcelHandler : MediatR.IRequestHandler<PrintExcel, PrintExcelResult> {
    private readonly ILogger _logger;

    public PrintExcelHandler(ILogger logger) {
        _logger = logger;
    }

    public Task<PrintExcelResult> Handle(PrintExcel request, CancellationToken cancellationToken) {
        // Printing runs synchronously on the calling thread, and the returned task is already
        // completed.
        return Task.FromResult(Print(request, cancellationToken));
    }

    private PrintExcelResult Print(PrintExcel request, CancellationToken cancellationToken) {
        // If Excel cannot be opened, the method returns before the try, so the finally and its
        // quit check do not run.
        if (!Excel.Open()) {
            return PrintExcelResult.Error("Excel kon niet geopend worden of is niet geïnstalleerd, controleer de instellingen");
        }

        object? oDoc = null;
        try {
            // These early returns still run the finally, where Excel quits if it has no open
            // documents.
            if (request.File == null) {
                return PrintExcelResult.Error("Er is geen bestand mee gegeven tijdens het printen van een Excel document");
            }

            if (request.Printer == null) {
                return PrintExcelResult.Error("Er dient een printer gekozen te zijn bij het juiste sjabloon, zie printer instellingen");
            }
            
            oDoc = Excel.Document.Open(request.File);
            
            if (oDoc == null) {
                return PrintExcelResult.Error("Excel kon niet geopend worden of is niet geïnstalleerd, controleer de instellingen of print via PDF");
            }

            // A Print value of zero or less opens and closes the file without printing, yet still
            // reports success.
            if (request.Print > 0) {
                // An empty printer string keeps Excel's current printer; a null one was already
                // rejected above.
                if (request.Printer is not null and not "") {
                    Excel.SetPrinter(request.Printer);
                }

                Excel.Print(request.Print);
            }
            
            return PrintExcelResult.Success();
        } catch (InvalidPrinterException e) {
            _logger.Error(e, "The selected printer could not be accessed");

            var printer = request.Printer ?? "Standaard";

            return PrintExcelResult.Error($"De printer {printer} is niet gevonden, controleer of de printer benaderbaar is");
        } catch (Exception e) {
            _logger.Error(e, "An error occurred while printing Excel");
            
            return PrintExcelResult.Error("Een onbekende fout is opgetreden tijdens het printen van Excel, neem contact op met de applicatie beheerder");
        } finally {
            // Whatever the outcome, the opened document is closed and Excel quits when no document is left open.
            if (oDoc != null) {
                Excel.Document.SetSaved(oDoc, true);
                Excel.Document.Close(oDoc);
                ComObject.DisposeObject(ref oDoc);
            }

            if (Excel.Document.Count == 0) {
                Excel.Quit();
            }
        }
    }
}
