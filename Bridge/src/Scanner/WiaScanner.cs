/*
 * Scans one or more pages through Windows Image Acquisition and returns the paths of the saved
 * files. The user picks a device in the WIA dialog, the matching device is connected, and each
 * page is transferred and saved to a new temporary file. Page size and resolution come from the
 * entry in the scanners array with the same DeviceId, falling back to the passed defaults. With
 * the feeder enabled the loop repeats while the device reports another page; without it, one page
 * is attempted. A transfer error ends the loop, and the pages saved so far are returned.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WIA;
using Device = WIA.Device;

namespace Bridge.Scanner
{
    internal sealed partial class WiaScanner : IWiaScanner
    {
        /// <summary>
        /// Format identifier passed to every ShowTransfer call.
        /// </summary>
        private const string FormatId = "{b96b3cae-0728-11d3-9d7b-0000f81ef32e}";

        private readonly ILogger _logger;

        public WiaScanner(ILogger logger)
        {
            _logger = logger;
        }

        public string[] Scan(Scanner[] scanners, bool useFeeder, int defaultDpi, double defaultWidth, double defaultHeight)
        {
            _logger.Information("Getting scanner scans");

            var deviceId = GetDeviceId();
            // When no device is selected, the scan ends with a message box and an empty result.
            if (deviceId == null || string.IsNullOrEmpty(deviceId))
            {
                _logger.Information("No device id was found");

                MessageBox.Show("Geen scanner(s) gevonden.");

                return Array.Empty<string>();
            }

            var common = new CommonDialog();
            var device = GetDevice(deviceId);
            if (device == null)
            {
                _logger.Information("No device was found");

                return Array.Empty<string>();
            }

            var paths = new List<string>();
            var hasMorePages = false;
            do
            {
                // WIA item collections start at index 1, so this is the device's first item.
                var item = device.Items[1];
                if (useFeeder)
                {
                    SetupAdf(item);
                }

                var scanner = GetScanner(scanners, deviceId);

                var width = GetWidth(scanner, defaultWidth);
                var height = GetHeight(scanner, defaultHeight);
                var dpi = GetDpi(scanner, defaultDpi);

                SetupPageSize(item, width, height, dpi);

                try
                {
                    var scannedImage = (ImageFile)common.ShowTransfer(item, FormatId, false);

                    var path = CreateTempFile();

                    scannedImage.SaveFile(path);

                    paths.Add(path);

                    if (useFeeder)
                    {
                        hasMorePages = HasMorePages(device);
                    }
                }
                catch (Exception exception)
                {
                    // A transfer or save error is logged and treated as the end of the pages, so
                    // the paths already collected are still returned.
                    _logger.Information("No more pages '{Message}'?", exception.Message);

                    hasMorePages = false;
                }
            }
            while (hasMorePages);

            return paths.ToArray();
        }

        private Scanner GetScanner(IEnumerable<Scanner> scanners, string deviceId)
        {
            var scanner = scanners.FirstOrDefault((x) => x.DeviceId == deviceId);
            if (scanner != null)
            {
                return scanner;
            }

            _logger.Warning("No scanner found with id '{DeviceId}'", deviceId);

            return null;
        }

        private static double GetWidth(Scanner scanner, double defaultWidth)
        {
            if (defaultWidth == 0.0)
            {
                defaultWidth = 11.0;
            }

            // Only the default falls back (0 becomes 11.0); a matching entry's Width is used even
            // when it is 0.
            return scanner?.Width ?? defaultWidth;
        }

        private static double GetHeight(Scanner scanner, double defaultHeight)
        {
            if (defaultHeight == 0.0)
            {
                defaultHeight = 15.7;
            }

            return scanner?.Height ?? defaultHeight;
        }

        private static int GetDpi(Scanner scanner, int defaultDpi)
        {
            // Unlike width and height, a default DPI of 0 is passed through unchanged.
            return scanner?.Dpi ?? defaultDpi;
        }

        private static bool HasMorePages(IDevice device)
        {
            Property feederReady = null;
            Property feederHasPage = null;

            foreach (Property property in device.Properties)
            {
                if (property.PropertyID == 3087)
                {
                    feederReady = property;
                }

                if (property.PropertyID == 3088)
                {
                    feederHasPage = property;
                }
            }

            // A property the device does not report counts as 0, which means no more pages.
            var feederHasPageValue = Convert.ToUInt32(feederHasPage?.Value ?? 0);
            var feederReadyValue = Convert.ToUInt32(feederReady?.Value ?? 0);

            // Bit 0 must be set in both values; for example, 1 and 3 continue scanning, while 0
            // and 1 stop it.
            return (feederHasPageValue & 1) != 0 && (feederReadyValue & 1) != 0;
        }

        private static void SetupPageSize(IItem item, double width, double height, int dpi)
        {
            SetProperty(item, "Horizontal Resolution", dpi);
            SetProperty(item, "Vertical Resolution", dpi);
            // Each extent is DPI times length less 0.05; at 300 DPI and the default width 11.0
            // that is 300 × 10.95 = 3285.
            SetProperty(item, "Horizontal Extent", dpi * (width - 0.05));
            SetProperty(item, "Vertical Extent", dpi * (height - 0.05));
        }

        private static void SetupAdf(IItem item)
        {
            SetProperty(item, "Document Handling Select", 1); // set feeder
        }

        private static string GetDeviceId()
        {
            try
            {
                // Any failure while selecting a device gives null, which Scan treats as no scanner
                // found.
                return new CommonDialog().ShowSelectDevice(WiaDeviceType.UnspecifiedDeviceType, true, false).DeviceID;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static Device GetDevice(string deviceId)
        {
            var deviceManager = new DeviceManager();

            var infos = deviceManager.DeviceInfos;

            Device device = null;
            foreach (DeviceInfo info in infos)
            {
                // If several entries share the id, each is connected and the last one is returned;
                // no match gives null.
                if (info.DeviceID != deviceId)
                {
                    continue;
                }

                device = info.Connect();
            }

            return device;
        }

        private static string CreateTempFile()
        {
            // GetTempPath ends with a separator and the N format gives 32 hex digits without
            // hyphens; the file itself is written later by SaveFile and is not deleted here.
            return $"{Path.GetTempPath()}{Guid.NewGuid():N}.jpg";
        }
    }
}
