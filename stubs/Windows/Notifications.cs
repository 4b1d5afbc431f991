// Stand-in for WinRT's Windows.UI.Notifications, the Windows notification centre, which exists
// only on Windows: the members that Bridge.Toast calls. A shown toast is written as one line to
// standard error, since standard output is the bridge's reply channel.
using Windows.Data.Xml.Dom;

namespace Windows.UI.Notifications;

public enum ToastTemplateType
{
    ToastImageAndText02
}

public sealed class ToastNotification
{
    public ToastNotification(XmlDocument content)
    {
        Content = content;
    }

    public XmlDocument Content { get; }
}

public sealed class ToastNotifier
{
    private readonly string _applicationId;

    internal ToastNotifier(string applicationId)
    {
        _applicationId = applicationId;
    }

    public void Show(ToastNotification notification)
    {
        Console.Error.WriteLine($"{_applicationId}: {notification.Content.GetXml()}");
    }
}

public static class ToastNotificationManager
{
    public static XmlDocument GetTemplateContent(ToastTemplateType type)
    {
        var document = new XmlDocument();
        document.LoadXml($"<toast><visual><binding template=\"{type}\"><image id=\"1\" src=\"\"/><text id=\"1\"></text><text id=\"2\"></text></binding></visual></toast>");

        return document;
    }

    public static ToastNotifier CreateToastNotifier(string applicationId)
    {
        return new ToastNotifier(applicationId);
    }
}
