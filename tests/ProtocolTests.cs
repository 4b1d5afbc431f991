using System.Text;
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

        // Input that is no request answers {} and the bridge goes on listening.
        Assert.Equal("{}", Wire.Send("this is not json"));
        Assert.Contains("The input could not be read as a request", Wire.Log());

        // A message longer than one read is read whole, also where a read of 10240 bytes cuts a
        // character in two, and logged with its whole length.
        var prefix = "{\"handler\":\"Encrypt\",\"data\":{\"password\":\"secret\",\"value\":\"";
        var value = new string('x', 10239 - prefix.Length) + new string('é', 10000);
        var request = $"{prefix}{value}\"}}}}";
        var cipherText = (string)JToken.Parse(Wire.Send(request));
        Assert.Equal(value, (string)Wire.Answer("Decrypt", new { password = "secret", value = cipherText }));
        Assert.Contains($"Read {Encoding.UTF8.GetByteCount(request)} bytes from the input", Wire.Log());
    }
}
