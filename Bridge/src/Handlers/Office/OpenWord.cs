/*
 * Input for opening File in Word, with an optional save path, a definition XML address and an
 * upload URL of any type.
 */
using MediatR;

namespace Bridge.Handlers.Office {
    internal sealed class OpenWord : IRequest<bool> {
        public string? DefinitionXmlUrl { get; set; }
        public string? File { get; set; }
        public string? OutputFile { get; set; }
        public object? UploadUrl { get; set; }
    }
}
