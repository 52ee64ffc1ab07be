/*
 * Holds a user and a received message packet together as one pair.
 */
namespace Galrarix.B
{
    public class ReceiveMsgStruct
    {
        public UserObj user { get; set; }
        public Galrarix.Net.MsgPacket msgpack { get; set; }
    }
}
