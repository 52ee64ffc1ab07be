// Stand-in for Starksoft.Aspen.Proxy's SOCKS5 client: the Starksoft.Aspen package is not served here. It opens a
// TCP connection to the proxy and asks it to connect on to a host and port (SOCKS version 5, RFC 1928), offering
// user name and password login (RFC 1929) when both are given. A refused login or connection throws.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Starksoft.Aspen.Proxy
{
    public interface IProxyClient
    {
        /// <summary>
        /// A connection to the destination through the proxy.
        /// </summary>
        TcpClient CreateConnection(string destinationHost, int destinationPort);
    }

    public class Socks5ProxyClient : IProxyClient
    {
        private readonly string proxyHost;
        private readonly int proxyPort;
        private readonly string proxyUserName;
        private readonly string proxyPassword;

        public Socks5ProxyClient(string proxyHost, int proxyPort)
            : this(proxyHost, proxyPort, null, null)
        {
        }

        public Socks5ProxyClient(string proxyHost, int proxyPort, string proxyUserName, string proxyPassword)
        {
            this.proxyHost = proxyHost;
            this.proxyPort = proxyPort;
            this.proxyUserName = proxyUserName;
            this.proxyPassword = proxyPassword;
        }

        public TcpClient CreateConnection(string destinationHost, int destinationPort)
        {
            TcpClient client = new TcpClient(proxyHost, proxyPort);
            try
            {
                NetworkStream stream = client.GetStream();
                bool login = !string.IsNullOrEmpty(proxyUserName) && !string.IsNullOrEmpty(proxyPassword);
                // greeting: the methods offered (0 none, 2 user name and password)
                stream.Write(login ? new byte[] { 5, 2, 0, 2 } : new byte[] { 5, 1, 0 }, 0, login ? 4 : 3);
                byte[] reply = Read(stream, 2);
                if (reply[0] != 5 || (reply[1] != 0 && !(login && reply[1] == 2)))
                    throw new ProxyException("代理服务器不接受所给的认证方式");
                if (reply[1] == 2)
                {
                    byte[] user = Encoding.UTF8.GetBytes(proxyUserName);
                    byte[] pass = Encoding.UTF8.GetBytes(proxyPassword);
                    byte[] auth = new byte[3 + user.Length + pass.Length];
                    auth[0] = 1;
                    auth[1] = (byte)user.Length;
                    Array.Copy(user, 0, auth, 2, user.Length);
                    auth[2 + user.Length] = (byte)pass.Length;
                    Array.Copy(pass, 0, auth, 3 + user.Length, pass.Length);
                    stream.Write(auth, 0, auth.Length);
                    if (Read(stream, 2)[1] != 0)
                        throw new ProxyException("代理服务器拒绝了用户名或密码");
                }

                // CONNECT, the destination as an IPv4 address or a host name
                IPAddress ip;
                byte[] address;
                byte type;
                if (IPAddress.TryParse(destinationHost, out ip) && ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    type = 1;
                    address = ip.GetAddressBytes();
                }
                else
                {
                    type = 3;
                    byte[] name = Encoding.ASCII.GetBytes(destinationHost);
                    address = new byte[1 + name.Length];
                    address[0] = (byte)name.Length;
                    Array.Copy(name, 0, address, 1, name.Length);
                }
                byte[] request = new byte[6 + address.Length];
                request[0] = 5;
                request[1] = 1;
                request[3] = type;
                Array.Copy(address, 0, request, 4, address.Length);
                request[4 + address.Length] = (byte)(destinationPort >> 8);
                request[5 + address.Length] = (byte)destinationPort;
                stream.Write(request, 0, request.Length);

                reply = Read(stream, 4);
                if (reply[1] != 0)
                    throw new ProxyException("代理服务器未能连接目标，错误码 " + reply[1]);
                // the bound address and port, which the caller does not need
                int rest = reply[3] == 1 ? 4 : reply[3] == 4 ? 16 : Read(stream, 1)[0];
                Read(stream, rest + 2);
                return client;
            }
            catch
            {
                client.Close();
                throw;
            }
        }

        private static byte[] Read(NetworkStream stream, int count)
        {
            byte[] data = new byte[count];
            for (int n = 0; n < count; )
            {
                int read = stream.Read(data, n, count - n);
                if (read == 0)
                    throw new ProxyException("代理服务器关闭了连接");
                n += read;
            }
            return data;
        }
    }

    public class ProxyException : Exception
    {
        public ProxyException(string message)
            : base(message)
        {
        }
    }
}
