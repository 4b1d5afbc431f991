/*
 * Answers the full registry name of a fixed sub key under HKEY_CURRENT_USER. The sub key is
 * created when it is missing, so this request also writes to the registry.
 */
using Microsoft.Win32;
using MediatR;
// ReSharper disable ArrangeObjectCreationWhenTypeEvident

namespace Bridge.Handlers.Register;

internal sealed class GetRegistryRootCurrentUser : IRequest<string?>
{
}

internal sealed class GetRegistryRootCurrentUserHandler : IRequestHandler<GetRegistryRootCurrentUser, string?>
{
    public Task<string?> Handle(GetRegistryRootCurrentUser request, CancellationToken cancellationToken)
    {
        // CreateSubKey opens the key if it exists and creates it otherwise. ToString on a
        // RegistryKey returns its full name, starting with HKEY_CURRENT_USER.
        using var subKey = Registry.CurrentUser.CreateSubKey("Software\\Hybrid SaaS");
        var rootKey = subKey.ToString();
        if (string.IsNullOrEmpty(rootKey))
        {
            return Task.FromResult(default(string));
        }

        return Task.FromResult(rootKey);
    }
}
