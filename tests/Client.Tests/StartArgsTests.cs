using Galrarix.B;
using Xunit;

namespace Client.Tests
{
    // evtafen.exe's start: MainWindow restarts it with "redologin" after a forced logout, and the protocol helper
    // (004) starts it with an md:// link, which MainWindow then acts on (ShowMsg) as if it came through the pipe.
    public class StartArgsTests
    {
        static string Read(params string[] args)
        {
            StartArgs start = new StartArgs(args);
            return start.FromType + "|" + start.FromArgs + "|" + start.IsReLogin;
        }

        [Fact]
        public void ALinkGivesItsActionAndArgumentsAndRedologinOnlyTurnsOffTheAutoLogin()
        {
            Assert.Equal("talk|melvaria=1001&x=1|False", Read("md://message/?action=talk&melvaria=1001&x=1"));
            Assert.Equal("||True", Read("redologin"));
            // ShowMsg reads the value of the first "name=value"; a link without one is not passed on
            Assert.Equal("||False", Read("md://message/?action=talk&melvaria"));
        }
    }
}
