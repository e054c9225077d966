using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES-256-CBC over UTF-8 text, Base64 on the wire. The key and IV are derived from the password
/// and salt (PBKDF2, SHA-1, 1000 rounds), so both sides need the same pair.
/// </summary>
public static class CipherHelper
{
    private const int ITERATIONS = 1000;

    public static string EncryptAES(string plainText, string salt, string password)
    {
        using (Aes aes = CreateAes(password, salt))
        using (ICryptoTransform encryptor = aes.CreateEncryptor())
        {
            byte[] plain = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
            byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
            return Convert.ToBase64String(cipher);
        }
    }

    /// <summary>
    /// Reverses EncryptAES. With silent set, text that is not valid Base64 or does not decrypt
    /// with this password and salt gives an empty string instead of an exception.
    /// </summary>
    public static string DecryptAES(string cipherText, string password, string salt, bool silent)
    {
        try
        {
            using (Aes aes = CreateAes(password, salt))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] cipher = Convert.FromBase64String((cipherText ?? string.Empty).Trim());
                byte[] plain = decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
                return Encoding.UTF8.GetString(plain);
            }
        }
        catch (Exception)
        {
            if (silent)
            {
                return string.Empty;
            }
            throw;
        }
    }

    private static Aes CreateAes(string password, string salt)
    {
        // PBKDF2 needs at least 8 salt bytes, so a short salt is padded by repeating it.
        byte[] saltBytes = Encoding.UTF8.GetBytes(string.IsNullOrEmpty(salt) ? "salt" : salt);
        if (saltBytes.Length < 8)
        {
            byte[] padded = new byte[8];
            for (int i = 0; i < padded.Length; ++i)
            {
                padded[i] = saltBytes[i % saltBytes.Length];
            }
            saltBytes = padded;
        }

        byte[] keyAndIv = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password ?? string.Empty), saltBytes, ITERATIONS, HashAlgorithmName.SHA1, 48);
        Aes aes = Aes.Create();
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        byte[] key = new byte[32];
        byte[] iv = new byte[16];
        Buffer.BlockCopy(keyAndIv, 0, key, 0, 32);
        Buffer.BlockCopy(keyAndIv, 32, iv, 0, 16);
        aes.Key = key;
        aes.IV = iv;
        return aes;
    }
}
