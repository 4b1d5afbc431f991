/*
 * Scans through a WIA scanner after choosing between the flatbed and the automatic document
 * feeder, asking with a message box unless an earlier answer was remembered. The remembered choice
 * lives in a static field, so every handler instance shares it for the rest of the process.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Bridge.Scanner;

namespace Bridge.Handlers.Printers {
    /// <summary>
    /// Response is an array of filenames from the scanner
    /// </summary>
    internal sealed class ScanHandler : MediatR.IRequestHandler<Scan, string[]> {
        private readonly IWiaScanner _wiaScanner;
        private static volatile ScanSources _rememberedScanSource = ScanSources.Unknown;

        public ScanHandler(IWiaScanner wiaScanner) {
            _wiaScanner = wiaScanner;
        }

        public Task<string[]> Handle(Scan request, CancellationToken cancellationToken) {
            // Starts from the remembered source; the dialog replaces it when nothing is remembered
            // or when Shift is held.
            var scanSource = _rememberedScanSource;
            
            if (_rememberedScanSource == ScanSources.Unknown || Keyboard.IsKeyDown(Keys.ShiftKey)) {
                var result = MessageBox.Show(
                    @"Druk op:
Ja voor de flatbed scanner
Nee voor de automatische document invoer (ADF). 

Houd de control toests in om uw antwoord te onthouden.
Houd de shift toests in om een andere keuzen te maken.",
                    @"Kies een methode",
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);

                // Yes selects the flatbed and No the document feeder; Cancel, or closing the
                // dialog, returns an empty array without scanning.
                if (result == DialogResult.Yes)
                    scanSource = ScanSources.Flatbed;
                else if (result == DialogResult.No)
                    scanSource = ScanSources.AutomaticDocumentFeeder;
                else
                    return Task.FromResult(new string[0]);
            }

            // Remember the answer if the control key is pressed
            if (Keyboard.IsKeyDown(Keys.ControlKey)) {
                // This also runs when the dialog was skipped, storing the same value again.
                _rememberedScanSource = scanSource;
            }

            // A null scanner list is passed on as an empty array.
            var scanners = request.Scanners ?? new Scanner.Scanner[0];
            var useDocumentFeeder = scanSource == ScanSources.AutomaticDocumentFeeder;
            
            return Task.FromResult(_wiaScanner.Scan(scanners, useDocumentFeeder, request.Dpi, request.Width, request.Height));
        }
    }
}
