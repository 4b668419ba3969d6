using System;
using System.Collections.Generic;
using Bralefen.Common;
using Bralefen.Types;

namespace Bralefen.User
{
    public delegate void CommandHandler(Command command);

    public delegate void ExceptionHandler(Exception exception);

    public enum WebConfigDownloadStatus : byte
    {
        FIRST_LOAD = 0,
        LOADING,
        LOADED,
        LOADED_BY_DEFAULT,
        FAILED,
        TIMEOUT,
    }

    public enum WebEnvironmentProductionType : byte
    {
        UNKNOWN = 0,
        PRODUCTION,
        TESTING,
        DEVELOPMENT,
    }

    /// <summary>
    /// A page on the portal; its name, in lower case, is the page's path.
    /// </summary>
    public enum WebPageKind : byte
    {
        MEMBER_CENTER = 0,
    }

    public enum UserDisconnectReason : byte
    {
        NONE = 0,
        DISCONNECTED_BY_USER,
        CONNECT_FAILED,
        ACCESS_DENIED,
        TRANSFER_REJECTED,
        TRANSFER_TIME_OUT,
        CONNECTION_LOST,
    }

    /// <summary>
    /// Commands to and from one service, made by IUserClient.CreateServiceClient.
    /// </summary>
    public interface IServiceClientForUser
    {
        void SendCommand(Command command);
        void RemoveCommandHandler(CommandHandler handler);
        IUserClient userClient { get; }
    }

    /// <summary>
    /// The game's side of a game client.
    /// </summary>
    public interface IGameClientCallbacks
    {
        void OnCommand(Command command);
    }

    /// <summary>
    /// The game's side of a user client.
    /// </summary>
    public interface IUserClientCallbacks
    {
        void OnFoundThemes(string gameName, List<ThemeInfo> themes);
        void OnQueryCareerStats(CareerStats careerStats);
        void OnLaunchWebPage(WebPageKind kind, string url);
    }

    public interface IGameClient
    {
        void SendCommand(Command command);
        /// <summary>
        /// The base server's index of the game; uint.MaxValue until the base has given it.
        /// </summary>
        uint gameIndex { get; }
        Bralefen.User.Chatroom.ChatroomModel chatroomModel { get; }
    }
}

namespace Bralefen.User.Detail
{
    /// <summary>
    /// What the user's own models (messages, ranking) may ask of the user client.
    /// </summary>
    public interface IUserClientSealed : IUserClient
    {
        void SendCommandToService(ServiceType serviceType, Command command);
        void SendPassCommandToGame(uint gameIndex, Command command);
    }
}

namespace Bralefen.User.Login
{
    public enum ConnectFailedReason : byte
    {
        LOGIN_FAILED = 0,
        VERIFY_FAILED,
    }
}
