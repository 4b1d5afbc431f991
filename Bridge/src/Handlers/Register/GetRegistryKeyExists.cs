/*
 * Answers whether a registry key given as a path string exists. RegistryKeyParser splits the path
 * into a root hive and a sub key path, and the handler tries to open that sub key read-only. A
 * null key, an unresolved hive or any exception all answer false.
 */
using Bridge.Register;
using MediatR;

namespace Bridge.Handlers.Register;

internal sealed class GetRegistryKeyExists : IRequest<bool>
{
    /// <summary>
    /// Registry key to check if it exists
    /// </summary>
    public string? Key { get; set; }
}

internal sealed class GetRegistryKeyExistsHandler : IRequestHandler<GetRegistryKeyExists, bool>
{
    public Task<bool> Handle(GetRegistryKeyExists request, CancellationToken cancellationToken)
    {
        if (request.Key is null)
        {
            return Task.FromResult(false);
        }

        try
        {
            var key = new RegistryKeyParser(request.Key);
            // The parser leaves RegistryKey null when it cannot resolve a root hive from the path,
            // and the answer is then false.
            if (key.RegistryKey is null)
            {
                return Task.FromResult(false);
            }

            // The sub key path comes from the parser's ToString and is opened relative to the
            // hive. OpenSubKey returns null for a key that does not exist, which becomes false.
            using var subKey = key.RegistryKey.OpenSubKey(key.ToString());
            return Task.FromResult(subKey is not null);
        }
        catch (Exception)
        {
            // Errors such as a denied registry access or a malformed path are reported as "does
            // not exist".
            return Task.FromResult(false);
        }
    }
}
