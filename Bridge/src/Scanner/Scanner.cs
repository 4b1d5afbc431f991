/*
 * Per-device scan settings, matched to the selected device by DeviceId.
 */
namespace Bridge.Scanner
{
    internal sealed class Scanner
    {
        public string DeviceId { get; set; }

        public double Height { get; set; }

        public double Width { get; set; }

        public int Dpi { get; set; }
    }
}
