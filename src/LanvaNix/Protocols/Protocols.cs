/*
 * Friend-list records: UserName pairs a nickname with an account id, FriendData_IG adds group,
 * relation and state for one friend, and FriendList holds a user's own name and state plus a
 * variable-length list of friends. The fixed records serialize through GetObjectData. FriendList
 * writes and reads its fields by hand so it can put a count before the list. Each field is aligned
 * before it is written or read, and Serialize and Deserialize must keep the same order.
 */
using System.Collections.Generic;
using Bralefen.Common;
using Bralefen.Serialization;
using Bralefen.Types;

namespace LanvaNix.Protocols
{
	// 單個的 user/friend 的資料內容
	public sealed class FriendData_IG : GtSerializable
	{
		// friend 的 BIO/ID
		public UserName bio { get; private set; }
		// 第幾個 group
		public uint groupId { get; private set; }
		// friend 跟自己的關係
		public FriendRelation relation { get; set; }
		// user 自己的 state
		public UserState state { get; set; }		
		// 判斷此人是否在線上
		public bool isOnline
		{
			get
			{
				// Tests only the IG_ONLINE bit of state, so other flags set alongside it do not
				// change the result.
				return ((byte)UserState.IG_ONLINE == ((byte)state & (byte)UserState.IG_ONLINE)) ? true : false;
			}
		}

		public FriendData_IG() : this(new UserName(), 0, FriendRelation.FRIEND_NONE, UserState.NONE) { }
		public FriendData_IG(UserName bio, UserState state) : this(bio, 0, FriendRelation.FRIEND_NONE, state) { }
		public FriendData_IG(UserName bio, uint groupId, FriendRelation relation, UserState state)
		{
			this.bio = bio;
			this.groupId = groupId;
			this.relation = relation;
			this.state = state;
		}

		public void GetObjectData(SerializationInfo info)
		{
			info.AddValue(() => bio);
			info.AddValue(() => groupId);
			info.AddValue(() => relation);
			info.AddValue(() => state);
		}
	}

	// 預先記錄群組好友的資料內容
	public sealed class FriendList : CustomizeSerializable
	{
		public UserName user { get; private set; }
		public UserState state { get; private set; }
		public List<FriendData_IG> friends { get; private set; }

		public FriendList() : this(new UserName(), UserState.NONE, new List<FriendData_IG>()) { }
		public FriendList(UserName user, UserState state, List<FriendData_IG> friends)
		{
			this.user = user;
			this.state = state;
			this.friends = friends;
		}

		public void Serialize(System.IO.Stream stream)
		{
			Serializer.AdjustGtAlignment(stream, user);
			Serializer.Serialize(stream, user);
			Serializer.AdjustGtAlignment(stream, state);
			Serializer.Serialize(stream, state);

			// The count goes out as a short ahead of the items so Deserialize knows how many to
			// read; above 32767 entries the cast wraps.
			short friendCount = (short)friends.Count;
			Serializer.AdjustGtAlignment(stream, friendCount);
			Serializer.Serialize(stream, friendCount);
			foreach (var friend in friends)
			{
				Serializer.AdjustGtAlignment(stream, friend);
				Serializer.Serialize(stream, friend);
			}
		}

		public void Deserialize(System.IO.Stream stream)
		{
			var userTemp = new UserName();
			Serializer.AdjustGtAlignment(stream, userTemp);
			Serializer.Deserialize(stream, ref userTemp);
			user = userTemp;

			var stateTemp = UserState.NONE;
			Serializer.AdjustGtAlignment(stream, stateTemp);
			Serializer.Deserialize(stream, ref stateTemp);
			state = stateTemp;

			// Reads the count back as a short; a count of zero or below reads no friends.
			short friendCount = 0;
			Serializer.AdjustGtAlignment(stream, friendCount);
			Serializer.Deserialize(stream, ref friendCount);

			for (short i = 0; i < friendCount; i++)
			{
				var friendTemp = new FriendData_IG();
				Serializer.AdjustGtAlignment(stream, friendTemp);
				Serializer.Deserialize(stream, ref friendTemp);
				// Friends are appended to the existing list, so deserializing into an instance
				// that already holds friends keeps the old entries.
				friends.Add(friendTemp);
			}
		}
	}

	// 代表使用者的名稱（ BIO, ID ）
	public sealed class UserName : GtSerializable
	{
		public string nickname { get; private set; }
		public AccountId accountId { get; private set; }
		
		public UserName() : this(string.Empty, AccountId.INVALID) { }
		public UserName(string nickname, AccountId accountId)
		{
			this.nickname = nickname;
			// Stores a new AccountId built from the given id instead of the passed instance.
			this.accountId = new AccountId(accountId.id);
		}
		public void GetObjectData(SerializationInfo info)
		{
			info.AddValue(() => nickname, StringType.NARROW, (short)ConstValue.USER_NICKNAME_LENGTH);
			info.AddValue(() => accountId);
		}
	}
}
