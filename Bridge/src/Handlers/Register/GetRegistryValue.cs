using Bridge.Register;
using MediatR;

// ReSharper disable ArrangeObjectCreationWhenTypeEvident

namespace Bridge.Handlers.Register;

internal sealed class GetRegistryValue : IRequest<object?>
{
    /// <summary>
    /// Get a value from the registry using the path to the key and name of the value as the key
    /// <example>
    ///    HKLM\System\CurrentControlSet\Services\TcpIp\Parameters\Hostname
    /// </example>
    /// </summary>
    public string? Key { get; set; }
}

internal sealed class GetRegistryValueHandler : IRequestHandler<GetRegistryValue, object?>
{
    public Task<object?> Handle(GetRegistryValue request, CancellationToken cancellationToken)
    {
        if (request.Key is null)
        {
            return Task.FromResult(default(object));
        }

        try
        {
            var key = new RegistryKeyParser(request.Key);
            if (key.RegistryKey is null)
            {
                return Task.FromResult(default(object));
            }
            using var subKey = key.RegistryKey.OpenSubKey(key.RegistrySubKey);
            var val = subKey?.GetValue(key.KeyName);
            if (val is null)
            {
                return Task.FromResult(default(object));
            }

            return Task.FromResult(val);
        }
        catch (Exception)
        {
            return Task.FromResult(default(object));
        }
    }
}
