/*
 * Checks the Encrypt and Decrypt handlers through Wire.Answer against one fixed ciphertext.
 * Decrypt also takes the value wrapped in double quotes, and a request lacking the value or the
 * password answers JSON null.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace Bridge.Tests;

public sealed class CipherTests
{
    // "hello world" encrypted with the password "secret".
    private const string HelloWorld = "0yFy+iintZVg8oo6b9b4tQ==";

    [Fact]
    public void EncryptAnswersBase64Text()
    {
        var cipherText = (string)Wire.Answer("Encrypt", new { password = "secret", value = "hello world" });

        Assert.Equal(HelloWorld, cipherText);
    }

    [Fact]
    public void DecryptAnswersThePlainText()
    {
        Assert.Equal("hello world", (string)Wire.Answer("Decrypt", new { password = "secret", value = HelloWorld }));
    }

    [Fact]
    public void DecryptTakesAQuotedValueAndNeedsValueAndPassword()
    {
        Assert.Equal("hello world", (string)Wire.Answer("Decrypt", new { password = "secret", value = $"\"{HelloWorld}\"" }));
        // A missing field gives a null answer, not an error object.
        Assert.Equal(JTokenType.Null, Wire.Answer("Decrypt", new { password = "secret" }).Type);
        Assert.Equal(JTokenType.Null, Wire.Answer("Decrypt", new { value = HelloWorld }).Type);
        // The log must name the missing password from the request just before.
        Assert.Contains("The request password was not set.", Wire.Log());
    }
}
