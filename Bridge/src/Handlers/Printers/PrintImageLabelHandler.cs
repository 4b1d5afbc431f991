/*
 * Prints label images listed in an XML file. Each /files/file element holds a base64 image, which
 * is written to a temporary file and printed as its own job with the chosen printer and paper
 * size. Errors come back as a PrintImageLabelResult with a Dutch message.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Serilog;

namespace Bridge.Handlers.Printers; 

internal sealed class PrintImageLabelHandler : MediatR.IRequestHandler<PrintImageLabel, PrintImageLabelResult> {
    private readonly ILogger _logger;

    public PrintImageLabelHandler(ILogger logger) {
        _logger = logger;
    }

    public Task<PrintImageLabelResult> Handle(PrintImageLabel parameters, CancellationToken cancellationToken) {
        return Task.FromResult(Print(parameters, cancellationToken));
    }

    private PrintImageLabelResult Print(PrintImageLabel parameters, CancellationToken cancellationToken) {
        string? tempImage = null;
        try {
            _logger.Information("Print image label handler executed");

            if (string.IsNullOrEmpty(parameters.FileList)) {
                return PrintImageLabelResult.Error("Geen bestanden gevonden om te printen");
            }
            
            var doc = new XmlDocument();
            // FileList is loaded as a file path or URI, not parsed as XML text.
            doc.Load(parameters.FileList);
                
            var fileNodes = doc.SelectNodes("/files/file");

            if (fileNodes == null || fileNodes.Count <= 0) {
                return PrintImageLabelResult.Error("Het formaat van de bestanden was niet correct");
            }
                        
            foreach (XmlElement fileNode in fileNodes) {
                // Invalid base64 throws a FormatException, which ends in the generic catch.
                var imageData = Convert.FromBase64String(fileNode.InnerText);
                tempImage = Path.GetTempFileName();
                File.WriteAllBytes(tempImage, imageData);

                using var printDoc = new PrintDocument();
                // A null name becomes empty, which makes PrinterSettings use the default printer.
                printDoc.PrinterSettings.PrinterName = parameters.PrinterName ?? "";

                PaperSize? size = null;

                if (parameters.PaperKind.HasValue) {
                    // PaperKind is compared with the numeric kind of each size the printer offers;
                    // when nothing matches, size stays null.
                    size = printDoc.PrinterSettings.PaperSizes.Cast<PaperSize>().FirstOrDefault(paperSize => (int) paperSize.Kind == parameters.PaperKind.Value);
                } 

                // The custom fallback takes Width and Height in hundredths of an inch, so 400 by
                // 200 gives a 4 by 2 inch label.
                printDoc.DefaultPageSettings.PaperSize = size ?? new PaperSize("Custom", parameters.Width, parameters.Height);
                printDoc.DefaultPageSettings.PrinterResolution = new PrinterResolution {
                    Kind = PrinterResolutionKind.High
                };

                // The handler reads the current tempImage because Print runs synchronously before
                // the next iteration reassigns it; the image is stretched over the full page
                // bounds.
                printDoc.PrintPage += (_, e) => {
                    using var fs = new FileStream(tempImage, FileMode.Open);
                    using var image = Image.FromStream(fs);
                    e.Graphics.DrawImage(image, e.PageBounds);
                };
                    
                printDoc.Print();
                    
                File.Delete(tempImage);
            }
            // The list file is deleted only after every image has printed; any exception leaves it
            // in place.
            File.Delete(parameters.FileList);

            return PrintImageLabelResult.Success();
        } catch (InvalidPrinterException e) {
            _logger.Error(e, "The selected printer could not be accessed");

            var printer = parameters.PrinterName ?? "Standaard";

            return PrintImageLabelResult.Error($"De printer {printer} is niet gevonden, controleer of de printer benaderbaar is");
        } catch (Exception e) {
            _logger.Error(e, "An error occurred while printing Excel");
            
            return PrintImageLabelResult.Error("Een onbekende fout is opgetreden tijdens het printen van Excel");
        } finally {
            // A print that failed leaves its image behind; File.Delete ignores one already deleted.
            if (tempImage != null) {
                File.Delete(tempImage);
            }
        }
    }
}
