/*
 * A MediatR request and handler that encrypt a string with a password and return Base64 text. The
 * key and IV come from PBKDF2 over the password, with a salt built from the password's length. The
 * output can only be read back by Decrypt's identical derivation.
 */
using MediatR;
using System.Security.Cryptography;
using System.Text;

namespace Bridge.Handlers.Cipher;

internal sealed class Encrypt : IRequest<string>
{
    public string Password { get; set; }

    public string Value { get; set; }
}


internal sealed class EncryptHandler : IRequestHandler<Encrypt, string>
{
    public async Task<string?> Handle(Encrypt request, CancellationToken cancellationToken)
    {
        // Null and empty values are rejected, so the output always comes from at least one
        // character.
        if (string.IsNullOrEmpty(request.Value))
        {
            throw new Exception("The request value was not set.");
        }

        if (request.Password is null ||
            string.IsNullOrEmpty(request.Password))
        {
            throw new Exception("The request password was not set.");
        }

        // This must stay identical to Decrypt: a 12-character password gives the salt
        // "12.00000000", formatted in the current culture.
        var salt = Encoding.ASCII.GetBytes(request.Password.Length.ToString("F8"));
        var key = new Rfc2898DeriveBytes(password: request.Password, salt: salt);

        // The first 32 bytes become the AES-256 key and the next 16 become the IV, matching
        // Decrypt's read order.
        var keyBytes = key.GetBytes(32);
        var vectorBytes = key.GetBytes(16);

        using var aesAlg = new RijndaelManaged();
        aesAlg.Key = keyBytes;
        aesAlg.IV = vectorBytes;
        using var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
        using var cipherStream = new MemoryStream();
        using var cryptoStream = new CryptoStream(cipherStream, encryptor, CryptoStreamMode.Write);
        using var encryptStream = new StreamWriter(cryptoStream);
        await encryptStream.WriteAsync(request.Value);
        // Closing the writer and then the CryptoStream flushes the final padded block. Reading the
        // bytes before this point would lose the tail.
        encryptStream.Close();
        cryptoStream.Close();
        cipherStream.Close();
        aesAlg.Clear();

        // MemoryStream.ToArray still returns the buffer after Close, so the bytes can be read
        // after the streams are shut.
        byte[] cipherTextBytes = cipherStream.ToArray();
        return Convert.ToBase64String(cipherTextBytes);
    }
}
