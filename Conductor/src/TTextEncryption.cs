/*
 * Encrypts bytes to Base64 text with AES, and decrypts Base64 text back to a UTF-8 string. Both
 * methods derive the key and IV from the fixed EncryptionKey and EncryptionSalt through
 * Rfc2898DeriveBytes, so output of Encrypt decrypts with Decrypt only while those two values stay
 * unchanged.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

public class TTextEncryption
{
    static string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER"; // 16 bytes or more

    static byte[] EncryptionSalt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

    public static string Encrypt(byte[] decryptedBytes)
    {
        string result = "";
        using (var aes = Aes.Create())
        {
            using (var pdb = new Rfc2898DeriveBytes(EncryptionKey, EncryptionSalt))
            {
                // The key and IV come from one derived byte stream, 32 then 16 bytes; Decrypt must
                // draw them in the same order to get matching values.
                aes.Key = pdb.GetBytes(32);
                aes.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    // Disposing the CryptoStream flushes the final padded block into ms, so
                    // ToArray is read only after this block closes.
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(decryptedBytes, 0, decryptedBytes.Length);
                    }
                    result = Convert.ToBase64String(ms.ToArray());
                }
            }
        }
        return result;
    }

    public static string Decrypt(string encryptedText)
    {
        string result = "";
        // Invalid Base64 throws FormatException here; a wrong key or damaged data can throw
        // CryptographicException when the stream flushes its padding.
        byte[] cipherBytes = Convert.FromBase64String(encryptedText);

        using (var aes = Aes.Create())
        {
            var pdb = new Rfc2898DeriveBytes(EncryptionKey, EncryptionSalt);
            aes.Key = pdb.GetBytes(32);
            aes.IV = pdb.GetBytes(16);
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(cipherBytes, 0, cipherBytes.Length);
                }
                // The plaintext is decoded as UTF-8, so only bytes that were UTF-8 text come back
                // unchanged.
                result = Encoding.UTF8.GetString(ms.ToArray());
            }
        }
        return result;
    }
}
