using MediatR;

namespace Bridge.Handlers.Printers;

/// <summary>
/// Get installed printers
/// </summary>
internal sealed class PrinterList : IRequest<PrinterList.Result>
{
    /// <summary>
    /// Printers and ErrorMessage are both nullable, so check Ok first to know which one holds the
    /// outcome.
    /// </summary>
    public sealed class Result
    {
        /// <summary>
        /// The Ok-Flag indicates if the request was processed successfully
        /// </summary>
        public bool Ok { get; set; }

        /// <summary>
        /// The names of the installed printers
        /// </summary>
        public string[]? Printers { get; set; }

        /// <summary>
        /// If the <see cref="Ok"/>-Flag is set to false, this property contains the error message
        /// </summary>
        public string? ErrorMessage { get; set; }
    }
}
