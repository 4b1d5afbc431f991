/*
 * Lists the names of all installed printers. Any exception is reported as Ok false, with its
 * message and a null printer array.
 */
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Bridge.Handlers.Printers {
    internal sealed class PrinterListHandler : MediatR.IRequestHandler<PrinterList, PrinterList.Result> {
        public Task<PrinterList.Result> Handle(PrinterList request, CancellationToken cancellationToken) {
            try {
                // On success ErrorMessage is an empty string rather than null, and the names keep
                // the order that InstalledPrinters gives them.
                return Task.FromResult(new PrinterList.Result {
                    Ok = true,
                    Printers = PrinterSettings.InstalledPrinters.Cast<string>().ToArray(),
                    ErrorMessage = ""
                });
            } catch (Exception e) {
                return Task.FromResult(new PrinterList.Result {
                    Ok = false,
                    Printers = null!,
                    ErrorMessage = e.Message
                });
            }
        }
    }
}
