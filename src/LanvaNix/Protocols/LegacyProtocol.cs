/*
 * Holds the protocol version that LoginPermissionData sends by default.
 */
using System.Net.Sockets;
using Bralefen.Serialization;
using Bralefen.Types;

namespace LanvaNix.Protocols
{
	public class LegacyProtocol
	{
		public const int PROTOCOL_VERSION = 17;
	}
}
