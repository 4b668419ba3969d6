/*
 * Round-trips protocol objects and raw values through Command and Serializer byte streams, and
 * exercises the Jsonlization mapper, sequence splitting, id equality and login-code parsing. Most
 * binary tests write through a Command of type 1, turn it into bytes with Serializer.Serialize,
 * then read them back with Deserialize into a new Command. Reading back in the same order as
 * writing shows that each value used exactly the bytes it should. Serializer.stringEncoding is
 * static and shared with StandInFixture, so every test sets it to BIG5 first.
 */
using System;
using System.Collections.Generic;
using Bralefen.Common;
using Bralefen.Serialization;
using Bralefen.Types;
using Bralefen.User.Finance;
using Bralefen.User.Message;
using Bralefen.User.TreasureChest;
using LanvaNix.Protocols;
using Xunit;

namespace Bralefen.Tests
{
    public class SerializationTests
    {
        public SerializationTests()
        {
            // xUnit builds a new instance for every test, so the static encoding is BIG5 before
            // each test runs; the expected sizes and the 15-byte nickname limit below count Big5
            // bytes.
            Serializer.stringEncoding = SerializationStringEncoding.BIG5;
        }

        /// <summary>
        /// Writes the value into a type-1 Command, serializes that Command to bytes, deserializes
        /// the bytes into a new Command and reads a T back; the new() constraint is there because
        /// ReadObject builds the instance it fills.
        /// </summary>
        private static T RoundTrip<T>(T value) where T : new()
        {
            var command = new Command(1);
            command.WriteObject(value);
            var copy = new Command();
            copy.Deserialize(new System.IO.MemoryStream(Serialize(command)));
            return copy.ReadObject<T>();
        }

        private static byte[] Serialize(Command command)
        {
            var stream = new System.IO.MemoryStream();
            Serializer.Serialize(stream, command);
            return stream.ToArray();
        }

        [Fact]
        public void ProtocolObjectsRoundTripThroughCommand()
        {
            var login = RoundTrip(new LoginPermissionData { userName = "player1", password = "pw", idx = 3, checkkey = 77, clientId = 9, permission = 1 });
            // The expected literals carry exact types (77u, (byte)9) because boxed values compare
            // equal only when their types match, so this also checks each field's type.
            Assert.Equal(new object[] { "player1", "pw", 3, 77u, (byte)9, (byte)1 },
                new object[] { login.userName, login.password, login.idx, login.checkkey, login.clientId, login.permission });

            var end = new DateTime(2026, 12, 24, 8, 30, 0);
            var chest = RoundTrip(new TreasureChest { index = 5, kind = (TreasureChestKind)2, sellCost = 900, isOnTrading = true, source = "活動寶箱", endTime = end });
            Assert.Equal(new object[] { 5u, (TreasureChestKind)2, 900u, true, "活動寶箱", end },
                new object[] { chest.index, chest.kind, chest.sellCost, chest.isOnTrading, chest.source, chest.endTime });

            const string body = "你好 hello";
            // size is the Big5 byte length of the body, worked out with the same converter the
            // serializer's encoding uses.
            var mail = RoundTrip(new GtMailInfo { toUser = new UserName("小明", new AccountId(42)), mailIndex = 8, senderName = "系統", title = "禮物", content = body, size = Big5Converter.ToBig5(body).Length });
            Assert.Equal(new object[] { "小明", 42u, 8, "系統", "禮物", body },
                new object[] { mail.toUser.nickname, mail.toUser.accountId.id, mail.mailIndex, mail.senderName, mail.title, mail.content });

            var command = new Command(1);
            // A NARROW string followed by a uint32: the number reads back only if the string took
            // exactly its encoded length.
            command.WriteString("麻將大師", StringType.NARROW);
            command.WriteUint32(271828);
            var copy = new Command();
            copy.Deserialize(new System.IO.MemoryStream(Serialize(command)));
            Assert.Equal(new object[] { "麻將大師", 271828u }, new object[] { copy.ReadString(StringType.NARROW), copy.ReadUint32() });
        }

        [Fact]
        public void MailRecordsAndEventPayloadsGoOutAtTheLengthTheyHold()
        {
            // Two mails back to back: the second is read where the first ends.
            var mails = new System.IO.MemoryStream();
            // The two sizes are Big5 byte counts: 2 for the two ASCII letters, 4 for two Chinese
            // characters at two bytes each.
            new GtMailInfo { mailIndex = 1, content = "hi", size = 2 }.Serialize(mails);
            new GtMailInfo { mailIndex = 2, title = "二", content = "你好", size = 4 }.Serialize(mails);
            mails.Position = 0;
            GtMailInfo first = new GtMailInfo(), second = new GtMailInfo();
            first.Deserialize(mails);
            second.Deserialize(mails);
            Assert.Equal(new object[] { "hi", 2, "二", "你好" }, new object[] { first.content, second.mailIndex, second.title, second.content });

            // A written stream's spare capacity is not sent.
            var written = new System.IO.MemoryStream();
            written.Write(new byte[] { 7, 8, 9 }, 0, 3);
            // Wraps a payload stream in a FINANCE ServiceEvent and returns the full serialized
            // command, so two payloads can be compared byte for byte.
            Func<System.IO.MemoryStream, byte[]> sent = payload =>
            {
                var command = new Command(1);
                command.WriteObject(new Bralefen.User.ServiceEvent((ServiceEventType)1, ServiceType.FINANCE, payload));
                return Serialize(command);
            };
            // The buffer-backed stream's capacity is exactly its three bytes, while the written
            // stream grew a larger buffer; equal output shows only Length bytes are sent.
            Assert.Equal(sent(new System.IO.MemoryStream(new byte[] { 7, 8, 9 }, 0, 3, true, true)), sent(written));
        }

        [Fact]
        public void JsonlizableRoundTripsThroughJsonlization()
        {
            var key = new UserClientKey(37) { variation = 4 };
            string json = Jsonlization.Jsonlize(key);
            // The exact string fixes member order and the short keys; uct was never set, so 1 is
            // the key's own default, which reads back below as FLASH.
            Assert.Equal("{\"gk\":37,\"uct\":1,\"vr\":4}", json);

            var back = new UserClientKey();
            Jsonlization.Dejsonlize(json, ref back);
            Assert.Equal(new object[] { (short)37, UserClientType.FLASH, 4u }, new object[] { back.gameKind, back.userClientType, back.variation });
        }

        [Fact]
        public void GtFieldsAndCharArraysKeepTheStreamInStep()
        {
            // The struct's short starts at offset 3 and is padded forward, not back over the third byte.
            var command = new Command(1);
            command.WriteUint8(1);
            command.WriteUint8(2);
            command.WriteUint8(3);
            command.WriteObject(new UserClientInfoV2 { gameKind = 37, type = UserClientType.UNITY, variation = 4, version = "1.0.2", macAddress = "00-11-22-33-44-55" });
            var copy = new Command();
            copy.Deserialize(new System.IO.MemoryStream(Serialize(command)));
            // The three bytes are read before the object, so any padding error would shift both
            // the bytes and the struct's fields.
            Assert.Equal(new byte[] { 1, 2, 3 }, new[] { copy.ReadUint8(), copy.ReadUint8(), copy.ReadUint8() });
            var info = copy.ReadObject<UserClientInfoV2>();
            Assert.Equal(new object[] { (short)37, UserClientType.UNITY, (byte)4, "1.0.2", "00-11-22-33-44-55" },
                new object[] { info.gameKind, info.type, info.variation, info.version, info.macAddress });

            // Eight Big5 characters take 16 bytes, more than the 15-byte nickname field.
            Assert.Throws<SerializationException>(() => new Command(1).WriteObject(new UserName("麻將大師麻將大師", new AccountId(42))));

            var stream = new System.IO.MemoryStream();
            // "你好ab" is four UTF-16 chars, which is why the read array below has length 4; the
            // uint written after it reads back only if the WIDE array took exactly its own bytes.
            Serializer.Serialize(stream, "你好ab".ToCharArray(), StringType.WIDE);
            Serializer.Serialize(stream, 271828u);
            stream.Position = 0;
            var chars = new char[4];
            uint next = 0;
            Serializer.Deserialize(stream, ref chars, StringType.WIDE);
            Serializer.Deserialize(stream, ref next);
            Assert.Equal(new object[] { "你好ab", 271828u }, new object[] { new string(chars), next });
        }

        [Fact]
        public void JsonlizationWritesAndFillsNullMembers()
        {
            // A null member is written as JSON null, not left out.
            Assert.Equal("{\"exi\":true,\"em\":null}", Jsonlization.Jsonlize(new ScratchCardWebPrizeAgreement { exchangeIcoin = true, email = null }));

            var agreement = new ScratchCardWebPrizeAgreement { email = null };
            // Dejsonlize fills members through ref, setting email even though it starts null.
            Jsonlization.Dejsonlize("{\"exi\":true,\"em\":\"a@b.tw\"}", ref agreement);
            var permit = new ScratchCardClaimNextPermission { info = null };
            // info starts null, so the mapper has to create the nested object before filling ft,
            // hm and tc.
            Jsonlization.Dejsonlize("{\"result\":1,\"info\":{\"ft\":\"YES\",\"hm\":\"hi\",\"tc\":3}}", ref permit);
            Assert.Equal(new object[] { true, "a@b.tw", 1, "YES", "hi", 3u },
                new object[] { agreement.exchangeIcoin, agreement.email, permit.result, permit.info.firstVisit, permit.info.hintMessage, permit.info.totalCards });
        }

        [Fact]
        public void LongListIsSplitAndRebuilt()
        {
            var pieces = new List<Command>();
            // Every finished piece goes to pieces.Add; 600 items are enough to need more than one
            // piece.
            var sender = new SequenceCommandSender<AccountId, UserName>(pieces.Add, 40);
            var items = new List<AccountId>();
            for (uint i = 0; i < 600; ++i)
            {
                items.Add(new AccountId(i));
            }
            sender.Send(items, new UserName("尾巴", new AccountId(9)));

            var receiver = new SequenceCommandReceiver<AccountId, UserName>();
            var ended = new List<bool>();
            foreach (Command piece in pieces)
            {
                // The sender's writes left the read position at the end, so each piece is rewound
                // before it is read.
                piece.ResetContentPosition();
                ended.Add(receiver.Receive(piece));
            }
            Assert.True(pieces.Count > 1);
            // FindIndex returns the first true, so a value of Count - 1 means only the last piece
            // ended the sequence.
            Assert.Equal(pieces.Count - 1, ended.FindIndex(e => e));
            var rebuilt = new List<AccountId>();
            receiver.AssignTo(rebuilt);
            Assert.Equal(items, rebuilt);
            Assert.Equal("尾巴", receiver.GetExtends().nickname);
            // Every piece's content stays under 1024 bytes.
            Assert.All(pieces, p => Assert.True(p.contentLength < 1024));

            // A short sequence after it sends only its own bytes, and is appended to a longer list.
            var one = new List<AccountId> { new AccountId(5) };
            var fresh = new List<Command>();
            new SequenceCommandSender<AccountId, UserName>(fresh.Add, 40).Send(one, new UserName());
            pieces.Clear();
            sender.Send(one, new UserName());
            // A fresh sender and the reused one give the same first-piece length, so the reused
            // sender carried nothing over from the 600-item send.
            Assert.Equal(fresh[0].contentLength, pieces[0].contentLength);
            pieces[0].ResetContentPosition();
            Assert.True(receiver.Receive(pieces[0]));
            receiver.AssignTo(rebuilt);
            // 601 is the 600 items already in rebuilt plus the single new one.
            Assert.Equal(601, rebuilt.Count);
        }

        [Fact]
        public void IdsCompareWithNullAndHashByValue()
        {
            AccountId account = null;
            ChannelId channel = null;
            ReleaseVersion version = null;
            // These comparisons go through the types' == and != operators, which must accept a
            // null operand on either side.
            Assert.True(account == null && channel == null && version == null);
            Assert.True(new AccountId(1) != null && new ChannelId() != null && new ReleaseVersion() != null);

            var keys = new HashSet<object> { new ChannelId(ChannelType.UNDEF_CHANNEL, 3), ThemeId.INVALID, new AccountId(uint.MaxValue) };
            // Both lookups use new instances, so Equals and GetHashCode compare by value;
            // ThemeId.INVALID equals a default ThemeId.
            Assert.True(keys.Contains(new ChannelId(ChannelType.UNDEF_CHANNEL, 3)) && keys.Contains(new ThemeId()));
        }

        [Fact]
        public void LoginCodeGivesConnectParameters()
        {
            // The code is a two-character prefix plus hex: 21 name chars give 42 digits and 15
            // password chars give 30, 74 characters in all.
            string code = "16" + Hex("alice", 21) + Hex("pw123", 15);
            ConnectParameters cp = ConnectParameters.ToParameters(code, false);
            Assert.Equal(WebDomainType.BEANFUN, cp.userDomain);
            // The fields keep the NUL padding, so it is trimmed before comparing.
            Assert.Equal("alice", cp.userName.TrimEnd('\0'));
            Assert.Equal("pw123", cp.password.TrimEnd('\0'));
            // The same hex with a "gt" prefix and true as the second argument selects
            // GAMETOWER_WEB.
            Assert.Equal(WebDomainType.GAMETOWER_WEB, ConnectParameters.ToParameters("gt" + code.Substring(2), true).userDomain);

            // The length is the same 74 characters, but 'z' is not a hex digit, so parsing throws
            // FormatException.
            Assert.Throws<FormatException>(() => ConnectParameters.ToParameters("16" + new string('z', 72), false));
        }

        /// <summary>
        /// Pads text with NULs to length chars and writes each char as at least two lowercase hex
        /// digits.
        /// </summary>
        private static string Hex(string text, int length)
        {
            string hex = string.Empty;
            foreach (char c in text.PadRight(length, '\0'))
            {
                hex += ((int)c).ToString("x2");
            }
            return hex;
        }
    }
}
