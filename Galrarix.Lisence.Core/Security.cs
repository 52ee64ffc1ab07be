using System;
using System.Security.Cryptography;
using System.Text;

namespace Galrarix.Lisence
{
    /// <summary>
    /// 机器码的加密：页面显示、用户复制发给厂商的是加密后的机器码。
    /// </summary>
    public class Security
    {
        /// <summary>
        /// 3DES 加密（ECB，PKCS7），密钥为 a_strKey 的 MD5，结果为 Base64。
        /// </summary>
        public string Encrypt3DES(string a_strString, string a_strKey)
        {
            using (var des = new TripleDESCryptoServiceProvider())
            using (var md5 = new MD5CryptoServiceProvider())
            {
                des.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(a_strKey));
                des.Mode = CipherMode.ECB;
                byte[] buffer = Encoding.UTF8.GetBytes(a_strString);
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(buffer, 0, buffer.Length));
            }
        }
    }
}
