/*
 * A MediatR request and handler that turn a Base64 ciphertext back into text. The handler derives
 * a 32-byte AES key and a 16-byte IV from the password with PBKDF2, using the same derivation as
 * the Encrypt handler. It then streams the bytes through a decrypting CryptoStream.
 */
using MediatR;
using System.Security.Cryptography;
using System.Text;

namespace Bridge.Handlers.Cipher;

internal sealed class Decrypt : IRequest<string>
{
    public string Password { get; set; }

    public string Value { get; set; }
}

internal sealed class DecryptHandler : IRequestHandler<Decrypt, string>
{
    public async Task<string?> Handle(Decrypt request, CancellationToken cancellationToken)
    {
        if (request.Value is null ||
            string.IsNullOrEmpty(request.Value))
        {
            throw new Exception("The request value was not set.");
        }

        if (request.Password is null || string.IsNullOrEmpty(request.Password))
        {
            throw new Exception("The request password was not set.");
        }

        // Surrounding double quotes are stripped first, so "\"QUJD\"" decodes the same as "QUJD".
        // Input that is not valid Base64 throws FormatException.
        var cipherText = Convert.FromBase64String(request.Value.Trim('"'));
        // The salt is the password length formatted with eight decimals, so a 5-character password
        // gives "5.00000000". The separator follows the current culture.
        var salt = Encoding.ASCII.GetBytes(request.Password.Length.ToString("F8"));
        var key = new Rfc2898DeriveBytes(password: request.Password,
                                         salt: salt);

        // The order of these calls matters: the first 32 derived bytes are the key and the next 16
        // are the IV, the same split that Encrypt uses.
        var keyBytes = key.GetBytes(32);
        var vectorBytes = key.GetBytes(16);

        using var aesAlg = new RijndaelManaged();
        aesAlg.Key = keyBytes;
        aesAlg.IV = vectorBytes;
        using var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
        using var cipherStream = new MemoryStream(cipherText);
        using var cryptoStream = new CryptoStream(cipherStream, decryptor, CryptoStreamMode.Read);
        using var decryptStream = new StreamReader(cryptoStream);
        // StreamReader decodes the plaintext as UTF-8 by default, which matches StreamWriter's
        // default in Encrypt.
        return await decryptStream.ReadToEndAsync();
    }
}
