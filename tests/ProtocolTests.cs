using Newtonsoft.Json.Linq;
using Xunit;

namespace Bridge.Tests;

public sealed class ProtocolTests
{
    [Fact]
    public void RequestsAreMatchedAnsweredAndLogged()
    {
        Assert.Equal("hello world", (string)Wire.Answer("dECRYPT", new { password = "secret", value = "0yFy+iintZVg8oo6b9b4tQ==" }));
        Assert.Equal("{}", Wire.Send("{\"handler\":\"Nothing\"}"));

        // Without data the request is made bare, so Decrypt finds no value and throws: null.
        Assert.Equal("null", Wire.Send("{\"handler\":\"Decrypt\"}"));
        Assert.Contains("System.Exception: The request value was not set.", Wire.Log());

        // A message longer than one read is read whole, and logged with its whole length.
        var value = new string('x', 30000);
        var request = $"{{\"handler\":\"Encrypt\",\"data\":{{\"password\":\"secret\",\"value\":\"{value}\"}}}}";
        var cipherText = (string)JToken.Parse(Wire.Send(request));
        Assert.Equal(value, (string)Wire.Answer("Decrypt", new { password = "secret", value = cipherText }));
        Assert.Contains($"Read {request.Length} bytes from the input", Wire.Log());
    }
}
