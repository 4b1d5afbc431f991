/*
 * Request to open File in Excel and, when Print is above zero, print it on Printer.
 */
using MediatR;

namespace Bridge.Handlers.Printers {
    internal sealed class PrintExcel : IRequest<PrintExcelResult> {
        public string? File { get; set; }
        public int Print { get; set; }
        public string? Printer { get; set; }
    }
}
