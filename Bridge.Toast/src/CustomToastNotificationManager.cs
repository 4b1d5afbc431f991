/*
 * Wraps the static Windows toast API behind an interface for fetching templates and showing
 * toasts.
 */
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace Bridge.Toast;

internal sealed class CustomToastNotificationManager : IToastNotificationManager
{
    public XmlDocument GetTemplateContent(ToastTemplateType type)
    {
        return ToastNotificationManager.GetTemplateContent(type);
    }

    public void ShowToastNotifier(string applicationId, ToastNotification toast)
    {
        // A new notifier is created on every call for the given application id.
        ToastNotificationManager.CreateToastNotifier(applicationId).Show(toast);
    }
}
