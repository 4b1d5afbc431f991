/*
 * Fills a Windows image-and-text toast template, putting the header and message in its text
 * elements and the icon in its image, then shows it under a fixed application id through the
 * injected manager.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace Bridge.Toast;

internal sealed class Notifier : INotifier
{
    private readonly IToastNotificationManager _toastNotificationManager;

    private const string AppId = "Hybrid SaaS Browser";

    public Notifier(IToastNotificationManager toastNotificationManager)
    {
        _toastNotificationManager = toastNotificationManager;
    }

    public Task SendAsync(string header, string message, string icon, CancellationToken cancellationToken)
    {
        // ToastImageAndText02 provides two text elements and one image element, which the fixed
        // indexes below rely on.
        var xml = _toastNotificationManager.GetTemplateContent(ToastTemplateType.ToastImageAndText02);
        var textNodes = xml.GetElementsByTagName("text");

        // A null header or message leaves that text element empty instead of failing.
        if (header is not null)
        {
            var headerText = xml.CreateTextNode(header);
            textNodes[0].AppendChild(headerText);
        }

        if (message is not null)
        {
            var messageText = xml.CreateTextNode(message);
            textNodes[1].AppendChild(messageText);
        }

        var imageNodes = xml.GetElementsByTagName("image");
        if (icon is not null)
        {
            // A relative icon path is resolved against the current directory and turned into a
            // file URI.
            var iconFullPath = $"file:///{Path.GetFullPath(icon)}";
            imageNodes[0].Attributes.GetNamedItem("src").NodeValue = iconFullPath;
        }

        var notification = new ToastNotification(xml);

        _toastNotificationManager.ShowToastNotifier(AppId, notification);

        // Showing happens synchronously and the cancellation token is not consulted.
        return Task.CompletedTask;
    }
}
