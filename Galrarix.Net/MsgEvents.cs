/*
 * Dispatches incoming message packets to subscribers and tracks LAN peers going online and
 * offline. Text from the server long link is split into packets. File-transfer control packets
 * update the shared FileUDP.Queue before they reach ReceiveMessageEvent, or instead of reaching
 * it. Online changes pass through LanUserQueue first, so subscribers only hear about changes that
 * actually alter the queue.
 */
using System.Net;

namespace Galrarix.Net
{
    public class MsgEvents
    {
        /// <summary>
        /// 接收消息的事件
        /// </summary>
        public static event ReceiveMessageEventHandler ReceiveMessageEvent;
        public static void RaiseReceiveMessageEvent(MsgPacket msg)
        {
            ReceiveMessageEvent?.Invoke(msg);
        }

        /// <summary>
        /// 局域网内同事上、下线的事件
        /// </summary>
        public static event LanUserOnlineChangedEventHandler LanUserOnlineChangedEvent;
        public static void RaiseLanUserOnlineChangedEvent(int userId, IPEndPoint remoteEP, bool isOnline)
        {
            if (isOnline)
            {
                // When Add or Remove returns false (the user is already known, or not present),
                // the event is not raised, so a repeated announcement does not fire twice.
                if (!LanUserQueue.Add(userId, remoteEP)) return;
            }
            else
            {
                if (!LanUserQueue.Remove(userId)) return;
            }
            LanUserOnlineChangedEvent?.Invoke(userId, remoteEP, isOnline);
        }

        /// <summary>
        /// 调用js的接收消息方法
        /// </summary>
        /// <param name="content"></param>
        public static void InvokeJsReceiveMessage(string content)
        {
            // Each ';'-separated piece is parsed on its own. Pieces that MsgPacket.ToPacket cannot
            // turn into a packet are dropped by the null check in the packet overload.
            string[] packs = content.Split(new[] { ';' });
            foreach (var simple in packs)
            {
                InvokeJsReceiveMessage(MsgPacket.ToPacket(simple));
            }
        }

        /// <summary>
        /// 处理单条消息队列
        /// </summary>
        public static void InvokeJsReceiveMessage(MsgPacket packet)
        {
            if (packet == null) return;

            switch (packet.Type)
            {
                case MsgType.SendFileRequest:
                    //写入接收线程对象
                    Net.Sockets.FileUDP.Queue[packet.ID] = new Net.Sockets.FileRecvUDP(packet.ID, packet.SendID, packet.GetIPEndPoint()) { IsLan = false, TotalLength = packet.GetFileLength() };
                    break;
                case MsgType.SendFileResponse:
                    //写入发送线程对象
                    if (!(Net.Sockets.FileUDP.Queue[packet.ID] is Net.Sockets.FileSendUDP sendUdp))
                    {
                        return;
                    }
                    // The peer endpoint is taken from the response. Receiving starts before hole
                    // punching so the punch replies get handled.
                    sendUdp.TargetEP = packet.GetIPEndPoint();
                    sendUdp.StartRecvDataService();
                    sendUdp.BeginMakeAHole();
                    break;
                case MsgType.CancelFile:
                    // 对方取消文件发送
                    if (Net.Sockets.FileUDP.Queue[packet.ID] is Net.Sockets.FileUDP fileUdp)
                    {
                        fileUdp.RaiseFileProgressEvent(-1, null);
                        return;
                    }
                    break;
            }
            RaiseReceiveMessageEvent(packet);// 调用js的接收消息方法
        }
    }
}
