/*
 * Declares two records that list their fields for serialization in GetObjectData. MasterInfo gives
 * a nickname as a wide string and a numeric id. ServiceInfo gives a service type and a user state,
 * both NONE when built with no arguments.
 */
using System;
using Solrotix;
using Bralefen.Serialization;
using Bralefen.Types;
using Bralefen.User;
using Bralefen.Common;
using Bralefen.Protocols;

namespace Bralefen.Protocols
{
	// MasterInfo
    public sealed class MasterInfo : Serializable
	{
		// Constructors
		public MasterInfo()
		{
			// A new record starts with an empty nickname and id 0, not null.
			masterNickname = string.Empty;
			masterId = 0;
		}
		// Properties
		public string masterNickname { get; set; }
		public uint masterId { get; set; }
		// Methods
		public void GetObjectData(SerializationInfo info)
		{
            info.AddValue(() => this.masterNickname, StringType.WIDE);
            info.AddValue(() => this.masterId);
		}
	}

	// ServiceInfo
    internal sealed class ServiceInfo : Serializable
	{
		// Constructors
		public ServiceInfo()
			: this(ServiceType.NONE, ServiceUserState.NONE)
		{
		}
		public ServiceInfo(ServiceType type, ServiceUserState state)
		{
			serviceType = type;
			serviceState = state;
		}
		// Properties
		public ServiceType serviceType { get; private set; }
		public ServiceUserState serviceState { get; private set; }
		// Methods
		public void GetObjectData(SerializationInfo info)
		{
            info.AddValue(() => this.serviceType);
            info.AddValue(() => this.serviceState);
		}
	}
}
