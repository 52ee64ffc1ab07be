using System;
using System.Net;
using System.Text;
using System.Threading;

namespace Galrarix.Net
{
    /// <summary>
    /// 消息数据包。字节格式（ToBytes）：
    /// [0] 起始标志 0x02，[1] 通道，[2] 消息类型，[3,11) 消息ID，[11,15) 发送方Id，[15,19) 接收方Id，
    /// [19,n-1) 内容，[n-1] 结束标志 0x03。
    /// 文件数据(FileData)与文件回执(FileCallback)的内容最后4字节是页码(Page)。
    /// 与消息服务器之间，数据包以 ToBytes 的 Base64 文本传送，多个包以 ";" 分隔。
    /// </summary>
    public class MsgPacket
    {
        const byte BEGIN_FLAG = 0x02;
        const byte END_FLAG = 0x03;
        const int HEAD_LENGTH = 19;

        static long lastID = DateTime.Now.Ticks;

        public long ID { get; private set; }
        public ChannelType Channel { get; set; }
        public MsgType Type { get; set; }
        public int SendID { get; set; }
        public int ReceID { get; set; }
        public byte[] Content { get; set; }
        /// <summary>
        /// 文件页码（从1开始）
        /// </summary>
        public int Page { get; set; }

        /// <summary>
        /// 新消息，取一个新的消息ID
        /// </summary>
        public MsgPacket() : this(Interlocked.Increment(ref lastID))
        {
        }

        public MsgPacket(long id)
        {
            ID = id;
        }

        public MsgPacket(MsgType type) : this()
        {
            Type = type;
        }

        public byte[] ToBytes()
        {
            // 没有内容的回执包，以页码为内容
            byte[] content = Content ?? (Page != 0 ? BitConverter.GetBytes(Page) : new byte[0]);
            byte[] datas = new byte[HEAD_LENGTH + content.Length + 1];
            datas[0] = BEGIN_FLAG;
            datas[1] = (byte)Channel;
            datas[2] = (byte)Type;
            Array.Copy(BitConverter.GetBytes(ID), 0, datas, 3, 8);
            Array.Copy(BitConverter.GetBytes(SendID), 0, datas, 11, 4);
            Array.Copy(BitConverter.GetBytes(ReceID), 0, datas, 15, 4);
            Array.Copy(content, 0, datas, HEAD_LENGTH, content.Length);
            datas[datas.Length - 1] = END_FLAG;
            return datas;
        }

        /// <summary>
        /// 只取包头和页码，不复制内容；不是数据包返回null
        /// </summary>
        public static MsgPacket ToSimplePacket(byte[] datas)
        {
            if (datas == null || datas.Length < HEAD_LENGTH + 1 || datas[0] != BEGIN_FLAG || datas[datas.Length - 1] != END_FLAG)
            {
                return null;
            }
            MsgPacket packet = new MsgPacket(BitConverter.ToInt64(datas, 3))
            {
                Channel = (ChannelType)datas[1],
                Type = (MsgType)datas[2],
                SendID = BitConverter.ToInt32(datas, 11),
                ReceID = BitConverter.ToInt32(datas, 15)
            };
            if ((packet.Type == MsgType.FileData || packet.Type == MsgType.FileCallback) && datas.Length >= HEAD_LENGTH + 4 + 1)
            {
                packet.Page = BitConverter.ToInt32(datas, datas.Length - 1 - 4);
            }
            return packet;
        }

        /// <summary>
        /// 还原整个数据包；不是数据包返回null
        /// </summary>
        public static MsgPacket ToPacket(byte[] datas)
        {
            MsgPacket packet = ToSimplePacket(datas);
            if (packet != null)
            {
                packet.Content = new byte[datas.Length - HEAD_LENGTH - 1];
                Array.Copy(datas, HEAD_LENGTH, packet.Content, 0, packet.Content.Length);
            }
            return packet;
        }

        /// <summary>
        /// 还原消息服务器发来的一个数据包（Base64文本）
        /// </summary>
        public static MsgPacket ToPacket(string text)
        {
            try
            {
                return ToPacket(Convert.FromBase64String(text.Trim()));
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// 文件请求/响应内容开头的对方IP端口：[0,4) IPv4地址，[4,8) 端口（由消息服务器填写）
        /// </summary>
        public IPEndPoint GetIPEndPoint()
        {
            byte[] address = new byte[4];
            Array.Copy(Content, 0, address, 0, 4);
            return new IPEndPoint(new IPAddress(address), BitConverter.ToInt32(Content, 4));
        }

        /// <summary>
        /// 文件请求内容 [16,24) 的文件大小
        /// </summary>
        public long GetFileLength()
        {
            return BitConverter.ToInt64(Content, 16);
        }

        /// <summary>
        /// 文件请求内容 [24,…) 的文件名（UTF-8）
        /// </summary>
        public string GetFileName()
        {
            return Encoding.UTF8.GetString(Content, 24, Content.Length - 24);
        }
    }
}
