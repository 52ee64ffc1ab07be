using Galrarix;
using OfflineLibraryDataBase;
using Xunit;

namespace Importer.Tests
{
    /// <summary>
    /// mdofflindb's argument as its three callers write it, read into MainWindow's fields.
    /// </summary>
    public class StartArgsTests
    {
        [Fact]
        public void CallersArgumentsLandInTheirFields()
        {
            // 002 frmDownLoad: the downloaded company package, deleted after the import.
            StartArgs comp = new StartArgs(AppUtility.UrlEncoder(@"C:\md\M0001.zip" + "\t1\t0\t0\t0\tlx"));
            Assert.Equal(@"C:\md\M0001.zip", comp.ZipPath);
            Assert.True(comp.IsDeleteZipFile);
            Assert.False(comp.IsMakeModel);
            Assert.Equal(0, comp.ImPortType);
            Assert.Empty(comp.DictionaryValues);

            // 005 frmDownloadModel, ExecuteImportZip("1"): import and make the model of one configuration.
            StartArgs model = new StartArgs(AppUtility.UrlEncoder(@"C:\md\P 1.zip" + "\t1\t" + "1" + "\t1\t" + "A&B 型" + "\tlx" + "\t" + "D:20;L:100"));
            Assert.Equal(@"C:\md\P 1.zip", model.ZipPath);
            Assert.True(model.IsMakeModel);
            Assert.Equal(1, model.ImPortType);
            Assert.Equal("A&B 型", model.StuName);
            Assert.Equal("20", model.DictionaryValues["D"]);
            Assert.Equal("100", model.DictionaryValues["L"]);

            // 018: a melvaria in the path field, kept as it is (MainWindow skips what is not a file).
            StartArgs link = new StartArgs(AppUtility.UrlEncoder("M0001" + "\t0\t0\t0\t0\tlx"));
            Assert.Equal("M0001", link.ZipPath);
            Assert.False(link.IsDeleteZipFile);
        }
    }
}
