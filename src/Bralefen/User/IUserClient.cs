/*
 * Contract for a user-side client that connects and disconnects, reports its connection phase, and
 * creates game and service clients. It also gives read-only access to the user's name, account,
 * money, profile and status, and to why a connection ended or was denied.
 */
using Bralefen.Common;
using Bralefen.Types;

namespace Bralefen.User {
    public interface IUserClient {
        void MainProcess();

        void Connect(ConnectParameters parameters);
        void Disconnect();

        void FindThemes(string gameName);
        void QueryCareerStats(string gameName);

        void LaunchWebPage(WebPageKind kind, uint flag);
        void SetExceptionHandler(ExceptionHandler handler);

        void DestroyAllServiceClient();
        /// <summary>
        /// The refill result comes back through the ref parameter, with a bool returned alongside
        /// it.
        /// </summary>
        bool TakeDailyRefillResult(ref DailyRefillResult refill);

        IGameClient CreateGameClient(IGameClientCallbacks callbacks);
        /// <summary>
        /// Each service client is made for one ServiceType and is given the CommandHandler passed
        /// in.
        /// </summary>
        IServiceClientForUser CreateServiceClient(ServiceType type, CommandHandler handler);

        /// <summary>
        /// Five separate checks, one for each connection phase, stand in for a single state value.
        /// </summary>
        bool IsUnconnected();
        bool IsConnecting();
        bool IsConnected();
        bool IsDisconnecting();
        bool IsDisconnected();

        bool IsActive();
        bool IsServiceEnabled(ServiceType type);

        // for diagnosis only
        void SendCommandToBase(Command command);

        /// <summary>
        /// Sets the game name and ID.
        /// </summary>
        /// <param name="sGameName">Game's name which are managed in BASE server.</param>
        /// <param name="iGameID">ID which is corresponding to game's name.</param>
        void SetGameNameAndID(string sGameName, short iGameID);

        Bralefen.User.Message.MessageClient messageClient {
            get;
        }

        string userName {
            get;
        }

        string nickname {
            get;
        }

        AccountId accountId {
            get;
        }
        uint GetNetworkQuality();

        /// <summary>
        /// The balance is a plain int, and its unit is given separately by currency.
        /// </summary>
        int money {
            get;
        }

        CurrencyType currency {
            get;
        }

        UserProfile userProfile {
            get;
        }

        UserStatus userStatus {
            get;
        }
        /// <summary>
        /// This is the only property here with a setter, and every other property is read-only.
        /// </summary>
        bool DirectlyConnectToBase {
            get;
            set;
        }

        /// <summary>
        /// Returns ConnectParameters, the same type that Connect takes.
        /// </summary>
        ConnectParameters connectParameters {
            get;
        }

        UserDisconnectReason disconnectReason {
            get;
        }

        AccessDenyReason accessDenyReason {
            get;
        }

        WebDomainType comeFromDomain {
            get;
        }
    }
}
