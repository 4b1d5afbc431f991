using MediatR;

namespace Bridge.Handlers.Printers {
    /// <summary>
    /// Response is a `MediatR.Unit`
    /// </summary>
    internal sealed class PrintImage : IRequest<Unit> {
        /// <summary>
        /// Both properties are nullable; the response carries no data.
        /// </summary>
        public string? File { get; set; }
        public string? PrinterName { get; set; }
    }
}
