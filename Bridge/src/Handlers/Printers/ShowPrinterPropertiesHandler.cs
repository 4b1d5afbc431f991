/*
 * Opens the printer driver's document properties dialog for a named printer through the Win32
 * DocumentProperties call. When the user confirms, the chosen DEVMODE is copied back into the
 * PrinterSettings that was passed in.
 */
using System;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using MediatR;

namespace Bridge.Handlers.Printers {
    /// <summary>
    /// Response is a `MediatR.Unit`
    /// </summary>
    internal sealed class ShowPrinterPropertiesHandler : MediatR.IRequestHandler<ShowPrinterProperties, Unit> {
        [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int DocumentProperties(
            IntPtr hwnd,
            IntPtr hPrinter,
            [MarshalAs(UnmanagedType.LPWStr)] string pDeviceName,
            IntPtr pDevModeOutput,
            IntPtr pDevModeInput,
            int fMode);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalFree(IntPtr hMem);

        public Task<Unit> Handle(ShowPrinterProperties request, CancellationToken cancellationToken) {
            // A null name becomes empty, which PrinterSettings treats as the default printer.
            OpenPrinterPropertiesDialog(new PrinterSettings {
                PrinterName = request.PrinterName ?? ""
            });

            return Task.FromResult(Unit.Value);
        }

        private static void OpenPrinterPropertiesDialog(PrinterSettings printerSettings) {
            // GetHdevmode returns a global memory handle to a DEVMODE for the current page
            // settings; the handle is locked to get a pointer and freed with GlobalFree at the
            // end.
            var hDevMode = printerSettings.GetHdevmode(printerSettings.DefaultPageSettings);
            var pDevMode = GlobalLock(hDevMode);
            // Mode 0 asks only for the number of bytes the driver's full DEVMODE needs, and that
            // number sizes the output buffer.
            var sizeNeeded = DocumentProperties(IntPtr.Zero, IntPtr.Zero, printerSettings.PrinterName, pDevMode, pDevMode, 0);
            // Mode 14 below combines DM_IN_BUFFER (8), DM_IN_PROMPT (4) and DM_OUT_BUFFER (2): it
            // starts from the current DEVMODE, shows the dialog and writes the result into this
            // buffer.
            var devModeData = Marshal.AllocHGlobal(sizeNeeded);
            // 1 (IDOK): the dialog was closed with OK and devModeData holds the chosen settings.
            var result = DocumentProperties(IntPtr.Zero, IntPtr.Zero, printerSettings.PrinterName, devModeData, pDevMode, 14);
            GlobalUnlock(hDevMode);
            if (result == 1) {
                printerSettings.SetHdevmode(devModeData);
                printerSettings.DefaultPageSettings.SetHdevmode(devModeData);
            }
            // Both buffers are freed only after the settings have been copied in, whatever the
            // dialog returned.
            GlobalFree(hDevMode);
            Marshal.FreeHGlobal(devModeData);
        }
    }
}
