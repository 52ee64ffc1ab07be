using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace Galrarix.Net.Tests
{
    /// <summary>
    /// One LAN client, as 018 MainWindow and 006 use 011: it starts MsgSrv, listens to MsgEvents and,
    /// like MainWindow.ReceiveFileMessage, accepts an offered file with SendFileStartReceNotice.
    /// Each peer lives in its own AppDomain, since 011 keeps its state in statics.
    /// </summary>
    public class Peer : MarshalByRefObject
    {
        readonly List<int> online = new List<int>();
        readonly List<string> files = new List<string>();
        string receiveDir;

        public int ID => MsgConfig.MyID;
        public string Text { get; private set; }

        public void Start(string dir, int myId = 0)
        {
            receiveDir = dir;
            if (myId != 0)
            {
                // A signed-in user (Id > 0) polls the message server. An IPv4 socket can't send to ::1, so the
                // LAN broadcast goes nowhere and the two peers don't see each other on the LAN.
                MsgConfig.MyID = myId;
                MsgConfig.BroadcastAddress = "::1";
            }
            MsgEvents.LanUserOnlineChangedEvent += (userId, remoteEP, isOnline) => { lock (online) if (isOnline) online.Add(userId); };
            MsgEvents.ReceiveMessageEvent += msg =>
            {
                if (msg.Type == MsgType.Text)
                    Text = Encoding.UTF8.GetString(msg.Content);
                else if (msg.Type == MsgType.File)
                {
                    // On a thread of its own: SendFileStartReceNotice waits for the sender's reply, which the sender
                    // (in this process too) handles on a thread-pool thread, and Mono grows its pool slowly.
                    string name = msg.GetFileName();
                    new Thread(() => MsgSrv.SendFileStartReceNotice(msg.ID, Path.Combine(receiveDir, name),
                        (id, bytePerSecond, length, total, error) => { if (error == null && length == total) lock (files) files.Add(name); })).Start();
                }
            };
            MsgSrv.StartMessageService();
        }

        public bool Sees(int userId) { lock (online) return online.Contains(userId); }
        public bool Received(string name) { lock (files) return files.Contains(name); }
        public void SendText(string text, int receId) => MsgSrv.SendText(text, receId);
        public void SendFile(string path, int receId) => MsgSrv.SendFileSendNotice(path, receId);
        public void Stop() => MsgSrv.CloseMessageService();
        public override object InitializeLifetimeService() => null;
    }

    public class LanPeers : IDisposable
    {
        public readonly Peer A, B;
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "NetTests" + Guid.NewGuid().ToString("N"));
        readonly AppDomain domainA, domainB;
        readonly MsgServer server;

        public LanPeers() : this(0)
        {
        }

        /// <summary>firstId != 0: users firstId and firstId + 1, who reach each other through the message server only.</summary>
        protected LanPeers(int firstId)
        {
            Directory.CreateDirectory(Path.Combine(Dir, "a"));
            Directory.CreateDirectory(Path.Combine(Dir, "b"));
            if (firstId != 0) server = new MsgServer();
            A = NewPeer("A", out domainA);
            B = NewPeer("B", out domainB);
            A.Start(Path.Combine(Dir, "a"), firstId);
            B.Start(Path.Combine(Dir, "b"), firstId == 0 ? 0 : firstId + 1);
        }

        static Peer NewPeer(string name, out AppDomain domain)
        {
            string assembly = typeof(Peer).Assembly.Location;
            domain = AppDomain.CreateDomain(name, null, new AppDomainSetup
            {
                ApplicationBase = Path.GetDirectoryName(assembly),
                ConfigurationFile = assembly + ".config"
            });
            return (Peer)domain.CreateInstanceAndUnwrap(typeof(Peer).Assembly.FullName, typeof(Peer).FullName);
        }

        public static bool Wait(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(50);
            return done();
        }

        public bool Online() => Wait(() => A.Sees(B.ID) && B.Sees(A.ID));

        /// <summary>
        /// A sends B a file of three pages, the last not full; B must report it done, and then it must read whole.
        /// </summary>
        public void SendFileAndCompare(string name, bool keepOpen)
        {
            byte[] bytes = new byte[4000];// 三页，最后一页不满
            new Random(7).NextBytes(bytes);
            string path = Path.Combine(Dir, "a", name);
            File.WriteAllBytes(path, bytes);

            using (keepOpen ? new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read) : null)
            {
                A.SendFile(path, B.ID);
                Assert.True(Wait(() => B.Received(name)));
            }
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(Dir, "b", name)));
        }

        public void Dispose()
        {
            A.Stop();
            B.Stop();
            AppDomain.Unload(domainA);
            AppDomain.Unload(domainB);
            server?.Dispose();
            Directory.Delete(Dir, true);
        }
    }

    public class LanTests : IClassFixture<LanPeers>
    {
        readonly LanPeers peers;

        public LanTests(LanPeers peers)
        {
            this.peers = peers;
        }

        [Fact]
        public void PeersSeeEachOtherComeOnline()
        {
            Assert.True(peers.Online());
        }

        [Fact]
        public void TextArrivesAtThePeer()
        {
            Assert.True(peers.Online());
            peers.A.SendText("你好, LAN", peers.B.ID);
            Assert.True(LanPeers.Wait(() => peers.B.Text == "你好, LAN"));
        }

        [Fact]
        public void OfferedFileArrivesWhole()
        {
            Assert.True(peers.Online());
            peers.SendFileAndCompare("part.bin", false);
        }

        [Fact]
        public void FileOpenInAnotherProgramIsSent()
        {
            // FileSendUDP opened the file for writing too, so a file open elsewhere was never sent.
            Assert.True(peers.Online());
            peers.SendFileAndCompare("open.bin", true);
        }
    }
}
