/*
 * Request to print FileName on PrinterName; the nested Result holds an Ok flag and an optional
 * error message.
 */
using MediatR;

namespace Bridge.Handlers.Printers {
    internal sealed class PrintFile : IRequest<PrintFile.Result> {
        public string FileName { get; set; }
        public string PrinterName { get; set; }

        public sealed class Result {
            public bool Ok { get; set; }
            public string ErrorMessage { get; set; }
        }
    }
}
