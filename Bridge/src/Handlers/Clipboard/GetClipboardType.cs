/*
 * A MediatR request with no parameters whose response is a single string.
 */
using MediatR;

namespace Bridge.Handlers.Clipboard {
    internal sealed class GetClipboardType : IRequest<string> {
    }
}
