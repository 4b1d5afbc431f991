using AsyncWindowsClipboard;
using MediatR;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Bridge.Handlers.Clipboard;

internal sealed class SaveClipboardImageToTemp : IRequest<string>;

internal sealed class SaveClipboardImageToTempHandler : IRequestHandler<SaveClipboardImageToTemp, string>
{
    public async Task<string> Handle(SaveClipboardImageToTemp request, CancellationToken cancellationToken)
    {
        var clipboard = new WindowsClipboardService(TimeSpan.FromMilliseconds(200));
        if (await clipboard.ContainsAsync(ClipboardDataFormat.CF_HDROP) && !System.Windows.Forms.Clipboard.ContainsImage())
        {
            return null;
        }

        if (!System.Windows.Forms.Clipboard.ContainsImage())
        {
            return null;
        }

        using Image i = System.Windows.Forms.Clipboard.GetImage();
        if (i == null)
        {
            return null;
        }

        ImageCodecInfo jpegCodec = ImageCodecInfo.GetImageEncoders()
                                                 .FirstOrDefault(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
        if (jpegCodec == null)
            return null;

        EncoderParameters encoderParams = new EncoderParameters(1);
        encoderParams.Param[0] = new EncoderParameter(Encoder.Quality, 85L);
        using EncoderParameters encoderParameters = encoderParams;

        var tempFile = GetTempFile(".jpg");
        i.Save(tempFile, jpegCodec, encoderParameters);
        return tempFile;
    }

    private static string GetTempFile(string extension) => System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"{Guid.NewGuid():N}{extension}");
}
