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

        public void Start(string dir)
        {
            receiveDir = dir;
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

        public LanPeers()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "a"));
            Directory.CreateDirectory(Path.Combine(Dir, "b"));
            A = NewPeer("A", out domainA);
            B = NewPeer("B", out domainB);
            A.Start(Path.Combine(Dir, "a"));
            B.Start(Path.Combine(Dir, "b"));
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

        public void Dispose()
        {
            A.Stop();
            B.Stop();
            AppDomain.Unload(domainA);
            AppDomain.Unload(domainB);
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
            SendFileAndCompare("part.bin", false);
        }

        [Fact]
        public void FileOpenInAnotherProgramIsSent()
        {
            // FileSendUDP opened the file for writing too, so a file open elsewhere was never sent.
            SendFileAndCompare("open.bin", true);
        }

        void SendFileAndCompare(string name, bool keepOpen)
        {
            Assert.True(peers.Online());
            byte[] bytes = new byte[4000];// 三页，最后一页不满
            new Random(7).NextBytes(bytes);
            string path = Path.Combine(peers.Dir, "a", name);
            File.WriteAllBytes(path, bytes);

            using (keepOpen ? new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read) : null)
            {
                peers.A.SendFile(path, peers.B.ID);
                Assert.True(LanPeers.Wait(() => peers.B.Received(name)));
            }
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(peers.Dir, "b", name)));
        }
    }
}
