using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Galrarix.B;
using Xunit;

namespace Galrarix.Tests
{
    using InitializeDatabase = Galrarix.B.DB.InitializeDatabase;

    /// <summary>
    /// The chat history (md_message) as 006 uses it: ucChatMain stores what is sent and received, reads the last
    /// read records and the unread ones when a chat opens and marks those read; ucChatHistory pages the history
    /// and jumps to a day.
    /// </summary>
    public class ChatTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "galrarix-chat-" + Guid.NewGuid().ToString("N"));
        private AppDomain domain;

        public ChatTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            if (domain != null)
                AppDomain.Unload(domain);
            SQLiteConnection.ClearAllPools();
            Directory.Delete(folder, true);
        }

        private object Start(Func<string, object> job)
        {
            domain = AppDomain.CreateDomain("chat", null, new AppDomainSetup { ApplicationBase = folder });
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            Client client = (Client)domain.CreateInstanceFromAndUnwrap(Path.Combine(bin, "Galrarix.Tests.dll"), typeof(Client).FullName,
                false, 0, null, new object[] { bin }, null, null);
            return client.Run(job, null);
        }

        private static ChatHistoryObj Record(string text, MessageDirect direct, MessageState state, DateTime time, int user = 7)
        {
            return new ChatHistoryObj
            {
                Content = "[微软雅黑_12_0_0_0_0,255_0_0_0]" + text,
                MessageDirect = direct,
                Status = (int)state,
                RecordTime = time,
                FilePath = "",
                TargetUserId = user,
                TargetUserName = "nick",
                TargetUserMelvaria = "1007"
            };
        }

        private static string Texts(System.Collections.Generic.IEnumerable<ChatHistoryObj> list)
        {
            return string.Join(" ", list.Select(m => m.Content.Substring(m.Content.IndexOf(']') + 1) + ":" + m.MessageDirect));
        }

        [Fact]
        public void AChatOpensWithTheLastReadRecordsAndTheUnreadOnesWhichItMarksReadAndTheHistoryPagesByDay()
        {
            Assert.Equal("old:Come sent:Go | later:Come | True | old:Come sent:Go later:Come | later:Come sent:Go old:Come | old:Come",
                Start(x =>
            {
                InitializeDatabase.InitializeSystemConfig();
                InitializeDatabase.InitializeData("1001");
                DateTime now = DateTime.Today.AddHours(12);
                // yesterday's, read; today's sent one; a later one that came while no chat with 7 was open; another user's
                ChatHistory.AddMsgRecord(Record("old", MessageDirect.Come, MessageState.ReceiveComplete, now.AddDays(-1)));
                ChatHistory.AddMsgRecord(Record("sent", MessageDirect.Go, MessageState.Sending, now.AddMinutes(-2)));
                ChatHistory.AddMsgRecord(Record("later", MessageDirect.Come, MessageState.SendSuccess, now.AddMinutes(-1)));
                ChatHistory.AddMsgRecord(Record("other", MessageDirect.Come, MessageState.SendSuccess, now, 8));

                // as ucChatMain.LoadUserChatHistory
                string read = Texts(ChatHistory.GetTopCountReadMsg(7, 5));
                var unread = ChatHistory.GetNoReadChatList(7);
                bool marked = unread.All(m => ChatHistory.UpdateMsgStatus(m.MsgID, (int)MessageState.ReceiveComplete))
                    && ChatHistory.GetNoReadChatList(7).Count == 0;
                // as ucChatHistory.Load and its date picker
                return read + " | " + Texts(unread) + " | " + marked + " | " + Texts(ChatHistory.GetTopCountReadMsg(7, 5))
                    + " | " + Texts(ChatHistory.GetChatList(7, "", null)) + " | " + Texts(ChatHistory.GetChatList(7, "", now.AddDays(-1)));
            }));
        }
    }
}
