using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Dillon.Security;

namespace Galrarix.Lisence
{
    /// <summary>
    /// 软件注册：机器码、试用期和注册码的检查。
    /// 注册码由厂商用私钥对 "ProdID|机器码|到期日" 签名而成，这里只有厂商的公钥：只能验证，不能生成。
    /// 授权状态（试用开始日、上次检查日、注册码）存在 LisencePath 下的 &lt;ProdID&gt;.lic 里。
    /// 调用方先设 ProdID、SoftName、isMain，再 GetInstance()。
    /// </summary>
    public class SoftReg
    {
        // 厂商的 RSA 公钥（占位）：换成厂商的公钥之前，没有注册码能通过验证。
        private const string PublicKey = "<RSAKeyValue><Modulus>YOUR_PUBLIC_KEY</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        private const int TrialDays = 15;
        private static SoftReg instance;

        public static string ProdID;
        public static string SoftName;
        /// <summary>调用方是否主程序（005、018、026 设 true，021、024 设 false）；检查不因它而不同。</summary>
        public static bool isMain;
        /// <summary>授权文件所在的文件夹，默认在用户的 AppData 下。</summary>
        public static string LisencePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Galrarix", "Lisence");

        /// <summary>显示机器码时 3DES 加密用的密钥（占位，厂商解密机器码用同一个）。</summary>
        public string key = "YOUR_3DES_KEY";

        public static SoftReg GetInstance()
        {
            if (instance == null)
                instance = new SoftReg();
            return instance;
        }

        /// <summary>
        /// 机器码：Windows 安装的 MachineGuid（没有时为空）、机器名和处理器数的 SHA1 前 8 字节，同一台机器上不变。
        /// </summary>
        public string GetMachineCode()
        {
            string guid = null;
            using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var crypt = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
            {
                if (crypt != null)
                    guid = crypt.GetValue("MachineGuid") as string;
            }
            string facts = guid + "|" + Environment.MachineName + "|" + Environment.ProcessorCount;
            using (var sha = SHA1.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(facts)), 0, 8).Replace("-", "");
            }
        }

        /// <summary>
        /// 检查授权，date 得到到期日（注册码的，或试用期的）。返回 99 已注册，1 已过期，
        /// 2 试用中（还有 5 天以上），3 试用只剩 5 天以内；今天早于上次检查的日期返回 ErrorCode.系统时间倒退，
        /// 保存的注册码验证不通过返回 ErrorCode.非法证书。第一次检查时记下试用开始日。
        /// 两个开关由调用方传入（005 传 true, false，其余 false, false），检查不因它们而不同。
        /// </summary>
        public int CheckLisence(ref DateTime? date, bool b1 = false, bool b2 = false)
        {
            DateTime today = DateTime.Today;
            string[] lines = ReadFile();
            if (today < Day(lines[1]))
                return (int)ErrorCode.系统时间倒退;
            if (today > Day(lines[1]) || !File.Exists(LisenceFile()))
            {
                lines[1] = Day(today);
                WriteFile(lines);
            }
            DateTime expire;
            if (lines[2].Length > 0)
            {
                if (!Verify(lines[2], out expire))
                    return (int)ErrorCode.非法证书;
                date = expire;
                return today <= expire ? (int)ErrorCode.午夜日期超过 : (int)ErrorCode.证书过期;
            }
            date = Day(lines[0]).AddDays(TrialDays);
            int left = (date.Value - today).Days;
            if (left <= 0)
                return (int)ErrorCode.证书过期;
            return left > 5 ? 2 : 3;
        }

        /// <summary>
        /// 保存注册码：只有通过验证的注册码才写入并返回 true；空的、格式不对的、签名不符的返回 false，什么也不写。
        /// time 是注册的时间（页面传 DateTime.Now），不参与验证。
        /// </summary>
        public bool WriteLisence(DateTime time, string code)
        {
            code = (code ?? "").Trim();
            DateTime expire;
            if (code.Length == 0 || !Verify(code, out expire))
                return false;
            string[] lines = ReadFile();
            lines[2] = code;
            WriteFile(lines);
            return true;
        }

        /// <summary>保存的注册码，没有时为空串。</summary>
        public string ReadLisence()
        {
            return ReadFile()[2];
        }

        // 注册码：到期日(yyyyMMdd)-签名(Base64)，签名为 RSA（PKCS#1，SHA256）对 "ProdID|机器码|到期日" 的签名。
        private bool Verify(string code, out DateTime expire)
        {
            expire = DateTime.MinValue;
            try
            {
                int i = code.IndexOf('-');
                string day = code.Substring(0, i);
                expire = DateTime.ParseExact(day, "yyyyMMdd", CultureInfo.InvariantCulture);
                byte[] data = Encoding.UTF8.GetBytes(ProdID + "|" + GetMachineCode() + "|" + day);
                using (var rsa = RSA.Create())
                {
                    rsa.FromXmlString(PublicKey);
                    return rsa.VerifyData(data, Convert.FromBase64String(code.Substring(i + 1)), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string LisenceFile()
        {
            return Path.Combine(LisencePath, ProdID + ".lic");
        }

        // 三行：试用开始日、上次检查日、注册码。没有文件时为今天、今天、空。
        private static string[] ReadFile()
        {
            string file = LisenceFile();
            if (File.Exists(file))
                return File.ReadAllLines(file);
            return new[] { Day(DateTime.Today), Day(DateTime.Today), "" };
        }

        private static void WriteFile(string[] lines)
        {
            Directory.CreateDirectory(LisencePath);
            File.WriteAllLines(LisenceFile(), lines);
        }

        private static string Day(DateTime d)
        {
            return d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private static DateTime Day(string s)
        {
            return DateTime.ParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
