// Stand-in game servers: the admin service. Its game master (data/admin.json) connects to a user,
// is busy or free, whispers, marks the user loud, mutes and unmutes the user; the user's client
// answers a whisper with SET_WHISPER_RESULT and a loud mark with SET_USER_LOUD, which are kept here.
using System.Collections.Generic;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Serialization;
using Bralefen.Types;

namespace StandIn
{
    /// <summary>data/admin.json.</summary>
    public class GameMaster
    {
        public string nickname = string.Empty;
        public uint id;
    }

    public class AdminService : IService
    {
        private readonly Host m_host;
        private uint m_nextWhisperId = 1;

        public AdminService(Host host)
        {
            m_host = host;
            master = host.LoadData<GameMaster>("admin.json");
        }

        public GameMaster master { get; private set; }
        /// <summary>The whisper ids users answered with SET_WHISPER_RESULT.</summary>
        public List<uint> whisperResults { get; } = new List<uint>();
        /// <summary>The accounts that answered a loud mark with SET_USER_LOUD.</summary>
        public List<uint> loudUsers { get; } = new List<uint>();

        public ServiceType type
        {
            get { return ServiceType.ADMIN; }
        }

        public void OnCommand(Connection user, Command command)
        {
            switch ((AdminServiceCommandType)command.type)
            {
                case AdminServiceCommandType.SET_WHISPER_RESULT:
                    whisperResults.Add(command.ReadUint32());
                    break;
                case AdminServiceCommandType.SET_USER_LOUD:
                    loudUsers.Add(user.account.accountId);
                    break;
            }
        }

        // The game master's own actions on a connected user; each is false if the user is not on.

        public bool ConnectUser(uint accountId)
        {
            var info = new MasterInfo { masterNickname = master.nickname, masterId = master.id };
            return Send(accountId, new Command((byte)AdminServiceToUserCommandType.MASTER_CONNECT_USER, info));
        }

        public bool DisconnectUser(uint accountId)
        {
            return Send(accountId, new Command((byte)AdminServiceToUserCommandType.MASTER_DISCONNECT));
        }

        public bool Busy(uint accountId, string message)
        {
            return Send(accountId, new Command((byte)AdminServiceToUserCommandType.MASTER_BUSY, message, StringType.WIDE));
        }

        public bool Free(uint accountId)
        {
            return Send(accountId, new Command((byte)AdminServiceToUserCommandType.MASTER_FREE));
        }

        /// <summary>Whispers to the user; the returned id is what the user's answer carries.</summary>
        public uint Whisper(uint accountId, string message)
        {
            lock (m_host.sync)
            {
                uint id = m_nextWhisperId++;
                var whisper = new UserReceivedMessage(master.nickname, message, id);
                return Send(accountId, new Command((byte)AdminServiceToUserCommandType.WHISPER, whisper)) ? id : 0;
            }
        }

        public bool Loud(uint accountId)
        {
            return Send(accountId, new Command((byte)AdminServiceToUserCommandType.LOUD_USER));
        }

        /// <summary>Mutes the user for duration ms; the mute's deadline goes by the message service.</summary>
        public bool Mute(uint accountId, uint duration)
        {
            return Send(accountId, new Command((byte)AdminServiceToUserCommandType.MASTER_MUTE_USER, master.nickname, StringType.WIDE))
                && Send(accountId, new Command((byte)MessageServiceToUserCommandType.MUTE_DEADLINE, duration), ServiceType.MESSAGE);
        }

        public bool Unmute(uint accountId)
        {
            return Send(accountId, new Command((byte)MessageServiceToUserCommandType.UNMUTE), ServiceType.MESSAGE);
        }

        private bool Send(uint accountId, Command command, ServiceType service = ServiceType.ADMIN)
        {
            lock (m_host.sync)
            {
                Connection user = m_host.baseServer.FindUser(accountId);
                if (user == null)
                {
                    return false;
                }
                m_host.baseServer.SendFromService(user, service, command);
                return true;
            }
        }
    }
}
