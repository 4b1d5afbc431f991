/*
 * Sets the X clipboard with xsel, then asks the clipboard handlers through Wire. Text answers
 * "text", a cleared clipboard "unknown", and text with no image an empty JSON object.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace Bridge.Tests;

public sealed class ClipboardTests
{
    [Fact]
    public void GetClipboardTypeAnswersTextOrUnknown()
    {
        Wire.Run("xsel", "--clipboard --input", "hi");
        Assert.Equal("text", (string)Wire.Answer("GetClipboardType"));

        Wire.Run("xsel", "--clipboard --clear");
        Assert.Equal("unknown", (string)Wire.Answer("GetClipboardType"));
    }

    [Fact]
    public void GetClipboardFileListAnswersNoFiles()
    {
        // A path put in as plain text is no file-drop list, so no files are answered.
        Wire.Run("xsel", "--clipboard --input", "/tmp/file.txt");

        Assert.Empty((JArray)Wire.Answer("GetClipboardFileList"));
    }

    [Fact]
    public void SaveClipboardImageToTempAnswersNothingWithoutAnImage()
    {
        Wire.Run("xsel", "--clipboard --input", "hi");

        Assert.Equal("{}", Wire.Send("{\"handler\":\"SaveClipboardImageToTemp\"}"));
    }
}
