/*
 * Request to print a PDF File on PrinterName, with an optional paper name and a copy count.
 */
using System.Drawing.Printing;
using MediatR;

namespace Bridge.Handlers.Printers {
    internal sealed class PrintPdf : IRequest<PrintPdfResult> {
        public string? File { get; set; }
        public string? PaperName { get; set; }
        public string? PrinterName { get; set; }
        public short Copies { get; set; } = 1;
    }
}
