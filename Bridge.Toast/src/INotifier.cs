/*
 * Contract for asynchronously sending a notification built from a header, message and icon.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Bridge.Toast;

public interface INotifier
{
    Task SendAsync(string header, string message, string icon, CancellationToken cancellationToken = default);
}
