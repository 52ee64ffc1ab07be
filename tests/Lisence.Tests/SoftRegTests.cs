using System;
using System.IO;
using Galrarix.Lisence;
using Xunit;

namespace Lisence.Tests
{
    // SoftReg as 021/024/026 use it, with the licence file in a temp folder.
    public class SoftRegTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "lic" + Guid.NewGuid().ToString("N"));

        public SoftRegTests()
        {
            SoftReg.LisencePath = dir;
            SoftReg.ProdID = "MDB";
            SoftReg.SoftName = "DemoSoft";
            SoftReg.isMain = false;
        }

        public void Dispose()
        {
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        static int Check()
        {
            DateTime? date = null;
            return SoftReg.GetInstance().CheckLisence(ref date, false, false);
        }

        [Fact]
        public void FreshMachineGetsTrial()
        {
            Assert.Equal(2, Check());
            Assert.Equal(2, Check());
        }

        [Fact]
        public void BadCodesAreRefusedAndNothingIsWritten()
        {
            var reg = SoftReg.GetInstance();
            Assert.False(reg.WriteLisence(DateTime.Now, "not a code"));
            Assert.False(reg.WriteLisence(DateTime.Now, "20991231-" + Convert.ToBase64String(new byte[128])));
            Assert.False(reg.WriteLisence(DateTime.Now, ""));
            Assert.False(Directory.Exists(dir));
            Assert.Equal("", reg.ReadLisence());
            Assert.NotEqual(99, Check());
        }

        [Fact]
        public void MachineCodeIsStable()
        {
            var reg = SoftReg.GetInstance();
            string code = reg.GetMachineCode();
            Assert.Equal(16, code.Length);
            Assert.Equal(code, SoftReg.GetInstance().GetMachineCode());
            Assert.Equal(new Security().Encrypt3DES(code, reg.key), new Security().Encrypt3DES(reg.GetMachineCode(), reg.key));
        }

        // Trial start and last check (days before today) in the licence file: 5 days or fewer left,
        // trial over, clock set back before the last check.
        [Theory]
        [InlineData(12, 0, 3)]
        [InlineData(15, 0, 1)]
        [InlineData(0, -1, 4)]
        public void TrialRules(int startDaysAgo, int lastDaysAgo, int expected)
        {
            Directory.CreateDirectory(dir);
            File.WriteAllLines(Path.Combine(dir, "MDB.lic"), new[] {
                DateTime.Today.AddDays(-startDaysAgo).ToString("yyyy-MM-dd"), DateTime.Today.AddDays(-lastDaysAgo).ToString("yyyy-MM-dd"), "" });
            Assert.Equal(expected, Check());
        }
    }
}
