using MediatR;

namespace Bridge.Handlers.Clipboard {
    /// <summary>
    /// Response is an array of file names, or an empty array when there were none.
    /// </summary>
    internal sealed class GetClipboardFileList : IRequest<string[]> {
    }
}
