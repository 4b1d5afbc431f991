/*
 * Looks up one printer by name through WMI and copies a few of its Win32_Printer properties into a
 * GetPrinterInfoResult. The name match ignores case. No match answers null. Any exception is
 * rethrown to the caller.
 */
using MediatR;
using System.Management;

namespace Bridge.Handlers.Printers;

internal sealed class GetPrinterInfo : IRequest<GetPrinterInfoResult?>
{
    public string? PrinterName { get; set; }
}

public sealed class GetPrinterInfoResult
{
    public bool Network { get; set; }
    public string? Description { get; set; }
    public string? PortName { get; set; }
    public short ExtendedPrinterStatus { get; set; }
    public short DetectedErrorState { get; set; }
    public bool WorkOffline { get; set; }
    public string? Location { get; set; }
}

internal sealed class GetPrinterInfoHandler : IRequestHandler<GetPrinterInfo, GetPrinterInfoResult?>
{
    public Task<GetPrinterInfoResult?> Handle(GetPrinterInfo request, CancellationToken cancellationToken)
    {
        try
        {
            // The query returns every printer on the machine, and the filter below picks one in
            // memory. The searcher is disposed when the method returns.
            using var objPrintersService = new ManagementObjectSearcher("SELECT * FROM Win32_Printer");

            // Filter
            var printer = objPrintersService.Get().Cast<ManagementObject>().FirstOrDefault(x =>
                    string.Compare(x["Name"].ToString(), request.PrinterName, StringComparison.OrdinalIgnoreCase) == 0);

            // A PrinterName that matches no printer ends here, and so does a null PrinterName,
            // because Compare never ranks a non-null name equal to null.
            if (printer is null)
            {
                return Task.FromResult(default(GetPrinterInfoResult));
            }

            // WMI reports ExtendedPrinterStatus and DetectedErrorState as unsigned 16-bit values.
            // Each boxed value is therefore unboxed as ushort first and then narrowed to short.
            // Unboxing straight to short would throw. Values above 32767 wrap, so 65535 becomes
            // -1.
            var result = new GetPrinterInfoResult
            {
                Network = (bool)printer["Network"],
                Description = (string)printer["Description"],
                PortName = (string)printer["PortName"],
                ExtendedPrinterStatus = (short)(ushort)printer["ExtendedPrinterStatus"],
                DetectedErrorState = (short)(ushort)printer["DetectedErrorState"],
                WorkOffline = (bool)printer["WorkOffline"],
                Location = (string)printer["Location"]
            };

            return Task.FromResult(result)!;
        }
        catch (Exception)
        {
            // The bridge logs the error and answers null, where an unknown printer answers {}.
            throw;
        }
    }
}
