/*
 * Writes several registry values by sending one SetRegistryValue request per dictionary entry
 * through the mediator. The requests are sent one after another. A null dictionary does nothing.
 */
using MediatR;

namespace Bridge.Handlers.Register;

internal sealed class SetRegistryValues : IRequest<Unit>
{
    public Dictionary<string, object?>? Values { get; set; }
}

internal sealed class SetRegistryValuesHandler : IRequestHandler<SetRegistryValues, Unit>
{
    private readonly IMediator _mediator;

    public SetRegistryValuesHandler(IMediator mediator)
    {
        _mediator = mediator;
    }

    public async Task<Unit> Handle(SetRegistryValues request, CancellationToken cancellationToken)
    {
        if (request.Values is null)
        {
            return Unit.Value;
        }

        // Each single write swallows its own errors, so one failing path does not stop the entries
        // after it. Entries are processed in the dictionary's enumeration order.
        foreach (var (key, value) in request.Values)
        {
            var req = new SetRegistryValue { Key = key, Value = value };
            await _mediator.Send(req, cancellationToken);
        }

        return Unit.Value;
    }
}
