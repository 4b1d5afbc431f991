/*
 * Request to show the properties dialog for PrinterName.
 */
using MediatR;

namespace Bridge.Handlers.Printers {
    internal sealed class ShowPrinterProperties : IRequest<Unit> {
        public string? PrinterName { get; set; }
    }
}
