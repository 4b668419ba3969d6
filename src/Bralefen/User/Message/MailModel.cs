/*
 * Defines the serializable payloads for mail commands. IntData pairs a user name with one integer,
 * used for counts, indices and result codes. GtMailList carries a user, a server index, a count
 * and a fixed array of mail entries. Each GetObjectData adds its fields in a fixed order.
 */
using LanvaNix.Protocols;
using Bralefen.Serialization;
using System.Linq.Expressions;

namespace Bralefen.User.Message
{
    public class IntData : GtSerializable
    {
        public UserName self { get; set; }
        public int data { get; set; }

        public IntData()
        {
            self = new UserName();
            data = 0;
        }
        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue<UserName>(() => self);
            info.AddValue<int>(() => data);
        }
    }



    public class GtMailList : GtSerializable
    {
        public UserName toUser { get; set; }
        public int serverIndex { get; set; }
        public int capacity { get; set; }
        /// <summary>
        /// The array is always created and serialized with 10 slots; capacity says how many of them
        /// hold mails, and OnReceiveMailList reads only that many.
        /// </summary>
        private const short MAX_MAIL_DL = 10;
        public GtMailInfo[] mailList { get; private set; }


        public GtMailList()
        {
            toUser = new UserName();
            serverIndex = 0;
            capacity = 0;
            mailList = new GtMailInfo[MAX_MAIL_DL];
        }
        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue<UserName>(() => toUser);
            info.AddValue<int>(() => serverIndex);
            info.AddValue<int>(() => capacity);
            info.AddValue<GtMailInfo[]>(() => mailList, MAX_MAIL_DL);
        }

    }
}
