/*
 * Holds one mail header together with its body, and reads or writes it in a fixed binary layout.
 * Before each field, Serializer.AdjustGtAlignment is called with a value of that field's type, and
 * then the field itself is written or read. The order is recipient, index, size, sender, type,
 * read flag, attachment flag, title, creation time and content. Serialize and Deserialize must
 * keep the same order and field widths. The content width comes from size, so size has to be
 * handled before content in both directions.
 */
using Bralefen.Types;
using Bralefen.Serialization;
using LanvaNix.Protocols;
using System;
using System.IO;


namespace Bralefen.User.Message
{
    public class GtMailInfo : CustomizeSerializable
    {
        /// <summary>
        /// Character width of the title field (7 * 3 = 21). Serialize writes the title at this
        /// width and Deserialize reads it back at the same width.
        /// </summary>
        private const Int16 ICALL_MAILTITLE_LENGTH = 7 * 3;

        /// <summary>
        /// Backing bytes for isRead and hasAttachment. The getters treat only 1 as true, so a byte
        /// of 2 read from the stream reports false.
        /// </summary>
        private Byte m_isReadByte;
        private Byte m_hasAttachmentByte;
        /// <summary>
        /// Raw creation time as a C-style Int32 tick count; createTime converts it on every get and
        /// set.
        /// </summary>
        private Int32 m_longCreateTime;

        public UserName toUser { get; set; }
        public Int32 mailIndex { get; set; }
        public Int32 size { get; set; }
        public String senderName { get; set; }
        public Byte type { get; set; }
        public Boolean isRead { get { return m_isReadByte == 1; } set { m_isReadByte = (value ? (byte)1 : (byte)0); } }
        public Boolean hasAttachment { get { return m_hasAttachmentByte == 1; } set { m_hasAttachmentByte = (value ? (byte)1 : (byte)0); } }
        public String title { get; set; }
        public DateTime createTime
        {
            // The conversion runs on every read, so the stored Int32 is the only source of the
            // time value.
            get { return CStyleDatetimeConverter.ConvertCStyleTicksToCShapDatetime(m_longCreateTime); }
            set { m_longCreateTime = CStyleDatetimeConverter.ConvertCShapDatetimeToCStyleTicks(value); }
        }
        public String content { get; set; }

        /// <summary>
        /// The create time is zeroed through the raw field, so the date converter is not called
        /// while the object is built.
        /// </summary>
        public GtMailInfo()
        {
            toUser = new UserName();
            mailIndex = 0;
            size = 0;
            senderName = String.Empty;
            type = 0;
            isRead = false;
            hasAttachment = false;
            title = String.Empty;
            m_longCreateTime = 0;
            content = String.Empty;
 
            m_isReadByte = 0;
            m_hasAttachmentByte = 0;
        }

        public void Serialize(Stream stream)
        {
            Serializer.AdjustGtAlignment(stream, toUser);
            Serializer.Serialize(stream, toUser);
            Serializer.AdjustGtAlignment(stream, mailIndex);
            Serializer.Serialize(stream, mailIndex);
            Serializer.AdjustGtAlignment(stream, size);
            Serializer.Serialize(stream, size );
            // Sender name is written at a fixed width of 15 characters, the same width as the
            // buffer Deserialize reads into.
            MailBasicTypes.SerializeString(stream, senderName, 15);
            Serializer.AdjustGtAlignment(stream, type);
            Serializer.Serialize(stream, type);
            Serializer.AdjustGtAlignment(stream, m_isReadByte);
            Serializer.Serialize(stream, m_isReadByte);
            Serializer.AdjustGtAlignment(stream, m_hasAttachmentByte);
            Serializer.Serialize(stream, m_hasAttachmentByte);
            MailBasicTypes.SerializeString(stream, title, ICALL_MAILTITLE_LENGTH);
            Serializer.AdjustGtAlignment(stream, m_longCreateTime);
            Serializer.Serialize(stream, m_longCreateTime);
            // Content goes out as size + 1 characters, the terminator included, as Deserialize reads it.
            MailBasicTypes.SerializeString(stream, content, size + 1);
        }

        public void Deserialize(Stream stream)
        {
            // Each field is read into a fresh local, which also serves as the type sample for the
            // alignment call, and is assigned only after it has been read.
            var newToUser = new UserName();
            Serializer.AdjustGtAlignment(stream, newToUser);
            Serializer.Deserialize(stream, ref newToUser);
            toUser = newToUser;
            
            var newMailIndex = 0;
            Serializer.AdjustGtAlignment(stream, newMailIndex);
            Serializer.Deserialize(stream, ref newMailIndex);
            mailIndex = newMailIndex;

            var newSize = 0;
            Serializer.AdjustGtAlignment(stream, newSize);
            Serializer.Deserialize(stream, ref newSize);
            // Limits size to 0 through ICALL_MAILCONTENT_LENGTH - 1. The content buffer is size +
            // 1, so the largest accepted size gives a buffer of exactly ICALL_MAILCONTENT_LENGTH
            // characters. When the check throws, toUser and mailIndex have already been
            // overwritten.
            if (newSize < 0 || newSize > MailBasicTypes.ICALL_MAILCONTENT_LENGTH - 1)
            {
                throw new InvalidDataException("Mail content size out of range: " + newSize);
            }
            size = newSize;
            
            // The sender buffer width of 15 matches the width Serialize uses; changeToString turns
            // the char buffer into the property value.
            var newSenderName = new char[15];
            Serializer.AdjustGtAlignment(stream, senderName);
            Serializer.Deserialize(stream, ref newSenderName, StringType.NARROW);
            senderName = MailBasicTypes.changeToString(newSenderName);

            var newType = byte.MinValue;
            Serializer.AdjustGtAlignment(stream, newType);
            Serializer.Deserialize(stream, ref newType);
            type = newType;

            var newIsReadByte = byte.MinValue;
            Serializer.AdjustGtAlignment(stream, newIsReadByte);
            Serializer.Deserialize(stream, ref newIsReadByte);
            m_isReadByte = newIsReadByte;

            var newHasAttachmentByte = byte.MinValue;
            Serializer.AdjustGtAlignment(stream, newHasAttachmentByte);
            Serializer.Deserialize(stream, ref newHasAttachmentByte);
            m_hasAttachmentByte = newHasAttachmentByte;

            // The title is read at the same 21-character width that Serialize writes.
            var newTitle = new char[ICALL_MAILTITLE_LENGTH];
            Serializer.AdjustGtAlignment(stream, newTitle);
            Serializer.Deserialize(stream, ref newTitle, StringType.NARROW);
            title = MailBasicTypes.changeToString(newTitle);

            var newLongCreateTime = 0;
            Serializer.AdjustGtAlignment(stream, newLongCreateTime);
            Serializer.Deserialize(stream, ref newLongCreateTime);
            m_longCreateTime = newLongCreateTime;
 
            // The width comes from the checked size: a size of 10 reads 11 narrow characters.
            var newContent = new Char[newSize + 1]; //含一個字串結束符號
            Serializer.AdjustGtAlignment(stream, newContent);
            Serializer.Deserialize(stream, ref newContent, StringType.NARROW);
            content = MailBasicTypes.changeToString(newContent);
        }
    }
}
