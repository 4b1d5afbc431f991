/*
 * Prints a Word document: Word and the document are opened, a printer is optionally selected, and
 * the document is printed when Print is above zero. The finally closes the document and quits Word
 * when nothing else is open. Failures come back as a PrintWordResult with a Dutch message, and
 * printer-access errors are reported separately.
 */
using System;
using System.Drawing.Printing;
using System.Threading;
using System.Threading.Tasks;
using Bridge.Office;
using Serilog;

namespace Bridge.Handlers.Printers {
    internal sealed class PrintWordHandler : MediatR.IRequestHandler<PrintWord, PrintWordResult> {
        private readonly ILogger _logger;

        public PrintWordHandler(ILogger logger) {
            _logger = logger;
        }

        public Task<PrintWordResult> Handle(PrintWord request, CancellationToken cancellationToken) {
            // This runs synchronously, and the returned task is already completed.
            return Task.FromResult(Print(request));
        }
        
        private PrintWordResult Print(PrintWord request) {
            // If Word cannot be opened, the method returns before the try, so the finally's
            // cleanup does not run.
            if (!Word.Open()) {
                return PrintWordResult.Error("Word kan niet geopend worden of is niet geïnstalleerd, controleer je instellingen");
            }

            object? oDoc = null;
            try {
                // Early returns from here on still pass through the finally.
                if (request.File == null) {
                    return PrintWordResult.Error("Er is geen bestand mee gegeven tijdens het printen van een Word document");
                }
                oDoc = Word.Document.Open(request.File);

                if (oDoc == null) {
                    return PrintWordResult.Error("Word kan niet geopend worden of is niet geïnstalleerd, controleer je instellingen of print via PDF");
                }
                
                // A Print value of zero or less skips printing yet still reports success.
                if (request.Print > 0) {
                    // An empty printer string keeps Word's current printer.
                    if (request.Printer is not null and not "") {
                        Word.SetPrinter(request.Printer);
                    }
                    Word.Print(request.Print, false);
                }
                
                return PrintWordResult.Success();

            } catch (InvalidPrinterException e) {
                _logger.Error(e, "The selected printer could not be accessed");

                var printer = request.Printer ?? "Standaard";

                return PrintWordResult.Error($"De printer {printer} is niet gevonden, controleer of de printer benaderbaar is");
            } catch (Exception e) {
                _logger.Error(e, "An error occurred while printing Word");
                
                return PrintWordResult.Error("Een onbekende fout is opgetreden tijdens het printen van Word, neem contact op met de applicatie beheerder");
            } finally {
                // Whatever the outcome, the opened document is closed and Word quits when no document is left open.
                if (oDoc != null) {
                    Word.Document.SetSaved(oDoc, true);
                    Word.Document.Close(oDoc);
                    ComObject.DisposeObject(ref oDoc);
                }

                // This runs even when no document was opened, so Word quits if it has no other
                // open document.
                if (Word.Document.Count == 0) {
                    Word.Quit();
                }
            }
        }
    }
}
