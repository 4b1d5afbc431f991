/*
 * Passes a header, message and icon to the injected INotifier, which shows a toast notification.
 */
using Bridge.Toast;
using MediatR;

namespace Bridge.Handlers.Toast;

/// <summary>
/// Sends a toast notification to the user
/// </summary>
internal sealed class SendToast : IRequest<bool>
{
    public string Header { get; set; }
    public string Message { get; set; }
    public string Icon { get; set; }
}

internal sealed class SendToastHandler : IRequestHandler<SendToast, bool>
{
    private readonly INotifier _notifier;

    public SendToastHandler(INotifier notifier)
    {
        _notifier = notifier;
    }

    public async Task<bool> Handle(SendToast request, CancellationToken cancellationToken)
    {
        // The answer is true once SendAsync completes. An exception from the notifier propagates
        // to the caller instead of turning into false.
        await _notifier.SendAsync(request.Header, request.Message, request.Icon, cancellationToken);
        return true;
    }
}
