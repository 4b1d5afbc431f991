/*
 * A MediatR request whose handler saves a clipboard bitmap as a JPEG temp file and returns its
 * path. It returns null when the clipboard holds no usable image or when no JPEG encoder is found.
 */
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
        // A file drop without bitmap data yields null, so copied image files are not treated as an
        // image.
        if (await clipboard.ContainsAsync(ClipboardDataFormat.CF_HDROP) && !System.Windows.Forms.Clipboard.ContainsImage())
        {
            return null;
        }

        if (!System.Windows.Forms.Clipboard.ContainsImage())
        {
            return null;
        }

        using Image image = System.Windows.Forms.Clipboard.GetImage();
        // GetImage can still return null if the content changes after the check above.
        if (image == null)
        {
            return null;
        }

        // The JPEG encoder is looked up by its format GUID, because Save with encoder parameters
        // needs the codec object itself.
        ImageCodecInfo jpegCodec = ImageCodecInfo.GetImageEncoders()
                                                 .FirstOrDefault(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
        if (jpegCodec == null)
            return null;

        using EncoderParameters encoderParameters = new EncoderParameters(1);
        // Quality is 85 on the 0–100 scale.
        encoderParameters.Param[0] = new EncoderParameter(Encoder.Quality, 85L);

        // The "N" format gives 32 hex digits with no hyphens, so names never collide in practice.
        // Nothing here deletes the file afterwards.
        var tempFile = GetTempFile(".jpg");
        image.Save(tempFile, jpegCodec, encoderParameters);
        return tempFile;
    }

    private static string GetTempFile(string extension) => System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"{Guid.NewGuid():N}{extension}");
}
