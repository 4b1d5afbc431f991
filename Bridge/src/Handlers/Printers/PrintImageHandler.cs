/*
 * Prints one image file on a single page, scaled to fit while keeping its aspect ratio. The static
 * PrintImage is also called directly from PrintFileHandler.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Threading;
using System.Threading.Tasks;
using MediatR;

namespace Bridge.Handlers.Printers {
    /// <summary>
    /// Response is a `MediatR.Unit`
    /// </summary>
    internal sealed class PrintImageHandler : MediatR.IRequestHandler<PrintImage, Unit> {
        public Task<Unit> Handle(PrintImage request, CancellationToken cancellationToken) {
            try {
                PrintImage(request.File, request.PrinterName);
            } catch (Exception) {
                // The bridge logs the error and answers null, so the caller knows nothing was printed.
                throw;
            }
            
            return Task.FromResult(Unit.Value);
        }

        public static void PrintImage(string? file, string? printerName) {
            // A null file returns silently without printing.
            if (file == null)
                return;
            
            var printDocument = new PrintDocument();
            
            printDocument.PrintPage += (_, args) => {
                using var image = new Bitmap(file);
                var bounds = args.PageBounds;
                // For example, a 2000x1000 image on an 850x1100 page is wider in ratio, so its
                // height becomes 1000/2000*850 = 425 while the width stays 850; it is drawn from
                // the top-left corner.
                if ((double) image.Width / image.Height > (double) bounds.Width / bounds.Height)
                    bounds.Height = (int) ((double) image.Height / image.Width * bounds.Width);
                else
                    bounds.Width = (int) ((double) image.Width / image.Height * bounds.Height);
                args.Graphics!.DrawImage(image, bounds);
            };

            // With no name given, the PrintDocument uses the default printer.
            if (string.IsNullOrEmpty(printerName)) {
                printDocument.Print();
            } else {
                printDocument.PrinterSettings.PrinterName = printerName;
                printDocument.Print();
            }
        }
    }
}
