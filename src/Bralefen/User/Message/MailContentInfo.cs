/*
 * Holds a mail's recipient, attached item slots, claim flag and body, and reads or writes them in
 * a fixed binary layout. Before each field, an alignment adjustment is made for that field's type.
 * Unlike GtMailInfo, the body is always a full ICALL_MAILCONTENT_LENGTH buffer, whatever size
 * holds. Every property except content has a private setter, so only the constructor and
 * Deserialize change them.
 */
using LanvaNix.Protocols;
using Bralefen.Serialization;
using Bralefen.Types;
using System;
using System.IO;

namespace Bralefen.User.Message
{
    public class MailContentInfo : CustomizeSerializable
    {
        /// <summary>
        /// Length of the itemIndex byte array, used in both the constructor and Deserialize. It is
        /// a count of slots, not a largest index.
        /// </summary>
        private const Int16 MAX_ITEM_INDEX = 9;

        public UserName ToUser { get; private set; }
        public Int32 itemCount { get; private set; }
        public Int32 size { get; private set; }
        public Byte[] itemIndex { get; private set; }
        public Byte hasGot { get; private set; }
        public String content { get; set; }

        public MailContentInfo()
        {
            ToUser = new UserName();
            itemCount = 0;
            size = 0;
            itemIndex = new Byte[MAX_ITEM_INDEX];
            hasGot = 0;
            content = String.Empty;
        }

        public void Serialize(Stream stream)
        {
            Serializer.AdjustGtAlignment(stream, ToUser);
            Serializer.Serialize(stream, ToUser);
            Serializer.AdjustGtAlignment(stream, itemCount);
            Serializer.Serialize(stream, itemCount);
            Serializer.AdjustGtAlignment(stream, size);
            Serializer.Serialize(stream, size);
            Serializer.AdjustGtAlignment(stream, itemIndex);
            Serializer.Serialize(stream, itemIndex);
            Serializer.AdjustGtAlignment(stream, hasGot);
            Serializer.Serialize(stream, hasGot);
            // Content always goes out at the full fixed width, regardless of size, which matches
            // the fixed buffer Deserialize reads.
            MailBasicTypes.SerializeString(stream, content, MailBasicTypes.ICALL_MAILCONTENT_LENGTH);
        }

        public void Deserialize(Stream stream)
        {
            var newToUser = new UserName();
            Serializer.AdjustGtAlignment(stream, newToUser);
            Serializer.Deserialize(stream, ref newToUser);
            ToUser = newToUser;

            var newItemCount = 0;
            Serializer.AdjustGtAlignment(stream, newItemCount);
            Serializer.Deserialize(stream, ref newItemCount);
            itemCount = newItemCount;

            var newSize = 0;
            Serializer.AdjustGtAlignment(stream, newSize);
            Serializer.Deserialize(stream, ref newSize);
            // Size is stored without a range check here, and it has no effect on how much content
            // is read.
            size = newSize;

            // A new 9-byte array replaces the previous itemIndex reference rather than being
            // filled in place.
            var newItemIndex = new Byte[MAX_ITEM_INDEX];
            Serializer.AdjustGtAlignment(stream, newItemIndex);
            Serializer.Deserialize(stream, ref newItemIndex);
            itemIndex = newItemIndex;

            var newHasGot = byte.MinValue;
            Serializer.AdjustGtAlignment(stream, newHasGot);
            Serializer.Deserialize(stream, ref newHasGot);
            hasGot = newHasGot;

            var newContent = new Char[MailBasicTypes.ICALL_MAILCONTENT_LENGTH]; //含一個字串結束符號
            Serializer.AdjustGtAlignment(stream, newContent);
            Serializer.Deserialize(stream, ref newContent, StringType.NARROW);
            content = MailBasicTypes.changeToString(newContent);
        }
    }
}
