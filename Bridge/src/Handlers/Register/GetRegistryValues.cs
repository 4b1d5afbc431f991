/*
 * Reads several registry values in one request. Each path is sent as its own GetRegistryValue
 * request through the mediator, and the results are collected into a dictionary keyed by the
 * requested path. Paths that cannot be read map to null.
 */
using MediatR;

namespace Bridge.Handlers.Register;

internal sealed class GetRegistryValues : IRequest<Dictionary<string, object?>>
{
    public string[]? Keys { get; set; }
}

internal sealed class GetRegistryValuesHandler : IRequestHandler<GetRegistryValues, Dictionary<string, object?>>
{
    private readonly IMediator _mediator;

    public GetRegistryValuesHandler(IMediator mediator)
    {
        _mediator = mediator;
    }

    public async Task<Dictionary<string, object?>> Handle(GetRegistryValues request, CancellationToken cancellationToken)
    {
        var result = new Dictionary<string, object?>();
        // With no Keys, the answer is an empty dictionary rather than null.
        if (request.Keys is null)
        {
            return result;
        }

        foreach (var key in request.Keys)
        {
            var val = await _mediator.Send(new GetRegistryValue { Key = key }, cancellationToken);
            // Assigning through the indexer means a duplicate path does not throw; the later read
            // overwrites the earlier one.
            result[key] = val;
        }

        return result;
    }
}
