/*
 * Answers a MediatR request with the name of the system default printer. A fresh PrinterSettings
 * starts out pointing at the default printer, so its PrinterName is that printer's name. Any
 * exception is logged, and the answer becomes null.
 */
using System.Drawing.Printing;
using MediatR;
using Serilog;

namespace Bridge.Handlers.Printers;

internal sealed class GetCurrentPrinter : IRequest<string?>
{
}

internal sealed class GetCurrentPrinterHandler : IRequestHandler<GetCurrentPrinter, string?>
{
    private readonly ILogger _logger;

    public GetCurrentPrinterHandler(ILogger logger)
    {
        _logger = logger;
    }

    public Task<string?> Handle(GetCurrentPrinter request, CancellationToken ct)
    {
        try
        {
            var printerName = new PrinterSettings().PrinterName;
            return Task.FromResult(printerName)!;
        }
        catch (Exception e)
        {
            _logger.Error(e, "An error occured while getting the current printer");
            return Task.FromResult(default(string));
        }
    }
}
