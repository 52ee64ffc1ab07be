using System;
using System.Security.Cryptography;
using System.Text;

namespace Galrarix.Encrypt
{
    /// <summary>
    /// AES-256（CBC，PKCS7）。密文为 Base64：前 16 字节是 IV，其后是密文；密钥是密钥文本（UTF-8）的 SHA-256。
    /// </summary>
    public class AES256
    {
        public string Decrypt(string value, string key)
        {
            byte[] data = Convert.FromBase64String(value);
            byte[] iv = new byte[16];
            Array.Copy(data, iv, iv.Length);
            using (SHA256 sha = SHA256.Create())
            using (Aes aes = Aes.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
                }
            }
        }
    }
}
