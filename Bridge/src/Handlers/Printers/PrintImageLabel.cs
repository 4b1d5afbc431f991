/*
 * Label print request: FileList names an XML file of base64 images, and PaperKind picks a printer
 * paper size, otherwise Width and Height are used.
 */
using MediatR;

namespace Bridge.Handlers.Printers; 

internal sealed class PrintImageLabel : IRequest<PrintImageLabelResult> {
    public string? PrinterName { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public int? PaperKind { get; set; }
    public string? File { get; set; }
    public string? FileList { get; set; }
}
