/*
 * Keeps a process-wide table of LAN users keyed by user ID, each entry holding the user's endpoint
 * and last heartbeat time. Add registers new users and refreshes known ones, so repeated
 * heartbeats keep a user alive. Each new LanUser starts its own background thread, which raises an
 * offline event once no refresh has arrived for over 30 seconds. Remove stops that thread.
 */
using System;
using System.Net;
using System.Threading;

namespace Galrarix.Net
{
    /// <summary>
    /// 局域网用户队列
    /// </summary>
    public static class LanUserQueue
    {
        /// <summary>
        /// 在线用户队列
        /// </summary>
        static System.Collections.Hashtable LanUserList = new System.Collections.Hashtable();

        /// <summary>
        /// 添加用户
        /// </summary>
        /// <param name="userId">用户Id</param>
        /// <param name="remoteEP">用户端口</param>
        /// <returns>新增加的队列，true标识新增，false标识覆盖重复</returns> 
        public static bool Add(int userId, IPEndPoint remoteEP)
        {
            // Lookup and insert happen under one lock, so two concurrent Adds for the same ID
            // cannot both create a LanUser and start two watcher threads.
            lock (LanUserList.SyncRoot)
            {
                if (LanUserList[userId] is LanUser user)
                {
                    user.EndPoint = remoteEP;
                    // Refreshing LastTime is what holds off the watcher thread's 30-second offline
                    // check.
                    user.LastTime = DateTime.Now;
                    return false;
                }

                LanUserList[userId] = new LanUser
                {
                    ID = userId,
                    EndPoint = remoteEP,
                    LastTime = DateTime.Now
                };
                return true;
            }
        }

        /// <summary>
        /// 删除移除用户
        /// </summary>
        /// <param name="userId">用户Id</param>
        /// <returns>ture标识删除成功，false标识失败</returns> 
        public static bool Remove(int userId)
        {
            lock (LanUserList.SyncRoot)
            {
                if (LanUserList.ContainsKey(userId))
                {
                    if (LanUserList[userId] is LanUser user)
                    {
                        // The watcher sees this flag only at its next loop check, so it may sleep
                        // up to 10 more seconds after removal before ending.
                        user.IsSelfTesting = false;// 关闭自测线程
                    }

                    LanUserList.Remove(userId);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 获取命名服端口
        /// </summary>
        /// <param name="userId">用户Id</param>
        /// <returns>获取用户端口</returns> 
        public static IPEndPoint Get(int userId)
        {
            // Reads without taking the lock and returns null when the ID is not in the table.
            return LanUserList[userId] is LanUser user ? user.EndPoint : null;
        }
    }

    /// <summary>
    /// 局域网用户(是否在线由心跳去判定)
    /// </summary>
    public class LanUser
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 用户IP端口
        /// </summary>
        public IPEndPoint EndPoint { get; set; }

        /// <summary>
        /// 最后一次收到心跳信息时间
        /// </summary>
        public DateTime LastTime { get; set; }

        /// <summary>
        /// 是否继续自测心跳
        /// </summary>
        internal bool IsSelfTesting = true;

        /// <summary>
        /// The watcher starts before Add's object initializer assigns ID and EndPoint. LastTime is
        /// set first, so the first check passes, and those values are assigned long before 30
        /// seconds run out.
        /// </summary>
        public LanUser()
        {
            LastTime = DateTime.Now;
            new Thread(() =>
            {
                while (IsSelfTesting)
                {
                    // 30秒之后没有收到心跳，下线
                    if ((DateTime.Now - LastTime).TotalSeconds > 30)
                    {
                        MsgEvents.RaiseLanUserOnlineChangedEvent(ID, EndPoint, false);
                        return;
                    }

                    // With a 10-second poll and a 30-second limit, a user last refreshed at t=0 is
                    // reported offline at a check between t=30 and t=40. The thread then returns,
                    // so the offline event is raised once.
                    Thread.Sleep(10 * 1000);// 去自测是否有心跳
                }
            })
            { IsBackground = true }.Start();
        }
    }
}
