using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Galrarix.Net.Tests
{
    /// <summary>
    /// The message server, on MsgServerUrl and MsgServerEndPoint: its UDP port answers a file socket's online test
    /// and learns the socket's endpoint; each post is answered "[1]" and handed to its receiver's long poll, a file
    /// request or response with the sender's file endpoint written into it, as CometUtility and MsgPacket describe.
    /// Like a distant server, it answers FileCompleted late (2 s, longer than the receiver's 1 s progress tick).
    /// </summary>
    public class MsgServer : IDisposable
    {
        readonly HttpListener http = new HttpListener();
        readonly UdpClient udp = new UdpClient(MsgConfig.ServerIPEndPoint);
        readonly ConcurrentDictionary<string, IPEndPoint> fileEPs = new ConcurrentDictionary<string, IPEndPoint>();
        readonly ConcurrentDictionary<int, BlockingCollection<string>> polls = new ConcurrentDictionary<int, BlockingCollection<string>>();

        public MsgServer()
        {
            http.Prefixes.Add(MsgConfig.ServerUrl);
            http.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        IPEndPoint remoteEP = null;
                        byte[] datas = udp.Receive(ref remoteEP);
                        MsgPacket packet = MsgPacket.ToSimplePacket(datas);
                        fileEPs[packet.ID + ":" + packet.SendID] = remoteEP;
                        udp.Send(datas, datas.Length, remoteEP);
                    }
                }
                catch (Exception) { }// closed
            }) { IsBackground = true }.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = http.GetContext();
                        new Thread(() => Answer(context)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception) { }// closed
            }) { IsBackground = true }.Start();
        }

        void Answer(HttpListenerContext context)
        {
            try
            {
                MsgPacket packet = MsgPacket.ToPacket(new StreamReader(context.Request.InputStream).ReadToEnd());
                string reply = MsgSrv.R_OK;
                if (packet.Type == MsgType.ClientLongLink)
                {
                    if (!Poll(packet.SendID).TryTake(out reply, 60000)) reply = "";
                }
                else
                {
                    if (packet.Type == MsgType.SendFileRequest || packet.Type == MsgType.SendFileResponse)
                    {
                        IPEndPoint fileEP = fileEPs[packet.ID + ":" + packet.SendID];
                        Array.Copy(fileEP.Address.GetAddressBytes(), 0, packet.Content, 0, 4);
                        Array.Copy(BitConverter.GetBytes(fileEP.Port), 0, packet.Content, 4, 4);
                    }
                    Poll(packet.ReceID).Add(Convert.ToBase64String(packet.ToBytes()));
                    if (packet.Type == MsgType.FileCompleted) Thread.Sleep(2000);
                }
                byte[] body = Encoding.ASCII.GetBytes(reply);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception) { }// closed, or the client gave up
        }

        BlockingCollection<string> Poll(int userId) => polls.GetOrAdd(userId, id => new BlockingCollection<string>());

        public void Dispose()
        {
            http.Close();
            udp.Close();
        }
    }

    public class ServerPeers : LanPeers
    {
        public ServerPeers() : base(1001)
        {
        }
    }

    public class ServerTests : IClassFixture<ServerPeers>
    {
        readonly ServerPeers peers;

        public ServerTests(ServerPeers peers)
        {
            this.peers = peers;
        }

        [Fact]
        public void FileThroughTheServerArrivesWholeAndClosed()
        {
            // FileRecvUDP posted FileCompleted holding the file and the lock that every page waits on, so B reported
            // the file done while it was still open (or, under Mono, with the pool full of waiting pages, late).
            peers.SendFileAndCompare("server.bin", false);
        }
    }
}
