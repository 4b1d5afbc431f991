/*
 * Writes one registry value. The path is parsed into a hive, a sub key and a value name, and any
 * missing sub keys are created on the way. A null path, a null value, an unresolved hive and any
 * exception all end quietly with Unit, so the caller cannot tell whether the write happened.
 */
using Bridge.Register;
using MediatR;

namespace Bridge.Handlers.Register;

internal sealed class SetRegistryValue : IRequest<Unit>
{
    public string? Key { get; set; }
    public object? Value { get; set; }
}

internal sealed class SetRegistryValueHandler : IRequestHandler<SetRegistryValue, Unit>
{
    public Task<Unit> Handle(SetRegistryValue request, CancellationToken cancellationToken)
    {
        if (request.Key is null)
        {
            return Task.FromResult(Unit.Value);
        }
        
        // ReSharper disable once UsePatternMatching
        var val = request.Value;
        // A null value writes nothing; it does not delete an existing value.
        if (val is null)
        {
            return Task.FromResult(Unit.Value);
        }

        try
        {
            var key = new RegistryKeyParser(request.Key);
            if (key.RegistryKey is null)
            {
                return Task.FromResult(Unit.Value);
            }
            // CreateSubKey creates every missing part of the sub key path and opens the key
            // writable, which SetValue needs.
            using var subKey = key.RegistryKey.CreateSubKey(key.RegistrySubKey);
            // SetValue picks the registry value kind from the runtime type of val. For example, an
            // int is stored as a DWORD and a string as a string value.
            subKey.SetValue(key.KeyName, val);
            return Task.FromResult(Unit.Value);
        }
        catch (Exception)
        {
            return Task.FromResult(Unit.Value);
        }
    }
}
