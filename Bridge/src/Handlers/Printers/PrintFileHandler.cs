/*
 * Prints any file on a named printer, falling back to the system default printer. Images with a
 * known extension are drawn directly through PrintImageHandler.PrintImage. Other files are handed
 * to the shell's printto verb, so the program registered for the file type does the printing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace Bridge.Handlers.Printers {
    internal sealed class PrintFileHandler : MediatR.IRequestHandler<PrintFile, PrintFile.Result> {
        /// <summary>
        /// Sets the Windows default printer by name; it is used afterwards to put back the default
        /// that was read at the start.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool SetDefaultPrinter(string name);

        private readonly ILogger _logger;

        public PrintFileHandler(ILogger logger) {
            _logger = logger;
        }

        public Task<PrintFile.Result> Handle(PrintFile request, CancellationToken cancellationToken) {
            try {
                var printerSettings = new System.Drawing.Printing.PrinterSettings();
                string defaultPrinter = printerSettings.PrinterName;

                // A null or empty name resolves to the default printer, read from a fresh
                // PrinterSettings.
                if (string.IsNullOrEmpty(request.PrinterName)) {
                    request.PrinterName = defaultPrinter;
                }

                if (IsImage(request.FileName)) {
                    PrintImageHandler.PrintImage(request.FileName, request.PrinterName);

                    return Status(true);
                }

                // Quotes are stripped from the printer name and the name is wrapped in quotes as
                // the printto argument. A path with no directory part makes the WorkingDirectory
                // throw, which ends in the outer catch.
                using var proc = new Process {
                    StartInfo = {
                        FileName = request.FileName ?? "",
                        UseShellExecute = true,
                        Verb = "printto",
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        Arguments = "\"" + (request.PrinterName ?? "").Replace("\"", "") + "\" ",
                        WorkingDirectory = Path.GetDirectoryName(request.FileName) ?? throw new InvalidOperationException()
                    }
                };

                bool ok;
                string error;

                try {
                    proc.Start();

                    ok = true;
                    error = "Geen programma geinstalleerd voor het afdrukken van bestand: " + request.FileName;

                    // Waits at most two seconds for the printing program; a process that is still
                    // running does not fail the request.
                    proc.WaitForExit(2000);
                } catch (Exception) {
                    ok = false;
                    error = "Geen programma geinstalleerd voor het afdrukken van bestand: " + request.FileName;
                }

                SetDefaultPrinter(defaultPrinter);

                return Status(ok, error);
            } catch (Exception e) {
                // Unexpected errors are logged and reported as not ok, with no message.
                _logger.Error(e, "An error occurred while printing a file");

                return Status(false);
            }
        }

        private static bool IsImage(string? fileName) {
            if (fileName == null)
                return false;
            // The extension is lowercased, so a name like PHOTO.JPG also counts; gif and tiff
            // files go through the shell instead.
            return new[] { ".png", ".jpg", ".jpeg", ".bmp" }.Contains(Path.GetExtension(fileName).ToLower());
        }

        private static Task<PrintFile.Result> Status(bool status, string? message = null) {
            return Task.FromResult(new PrintFile.Result {
                Ok = status,
                ErrorMessage = message
            });
        }
    }
}
