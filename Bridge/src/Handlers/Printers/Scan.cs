using Bridge.Scanner;
using MediatR;

namespace Bridge.Handlers.Printers {
    /// <summary>
    /// Response is an array of filenames from the scanner
    /// </summary>
    internal sealed class Scan : IRequest<string[]> {
        /// <summary>
        /// May be null; the handler then scans with an empty array.
        /// </summary>
        public Scanner.Scanner[] Scanners { get; set; }
        public int Dpi { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
