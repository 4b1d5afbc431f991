/*
 * Lets Notifier build and show toasts through an injectable dependency rather than Windows
 * statics.
 */
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace Bridge.Toast;

internal interface IToastNotificationManager
{
    XmlDocument GetTemplateContent(ToastTemplateType type);

    void ShowToastNotifier(string applicationId, ToastNotification toast);
}
