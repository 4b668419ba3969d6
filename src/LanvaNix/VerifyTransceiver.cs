/*
 * Client side of the picture-code verification exchange. It connects to one of two configured
 * servers and sends a user name with a code. It raises events for the received picture, the
 * success or failure reply, connection changes and access denial. Connect wires a fresh
 * Transmitter's events to private handlers, which log them and pass them on to this class's public
 * events. MainProcess must be called repeatedly to pump the transmitter; a timer started by a
 * successful Connect and cleared in OnReady tracks connect timeout.
 */
using System;
using System.Net;
using Solrotix.Chrono;
using LanvaNix.Network;
using LanvaNix.Protocols;
using Bralefen.Common;
using Bralefen.Types;
using Bralefen.User;

namespace LanvaNix
{
	public class VerifyTransceiver
	{
		private Transmitter m_transmitter = null;

		private const uint MAX_CONNECT_IPENDPOINT = 2;
		private IPEndPoint[] m_connectIps = new IPEndPoint[MAX_CONNECT_IPENDPOINT];
		private const uint CONNECT_INTERVAL = 5000;
		private TimedBool m_connectTimer = new TimedBool();
		/// <summary>
		/// Counts connection attempts in the current round; Connect refuses once it reaches two,
		/// and Reconnect resets it.
		/// </summary>
		private uint m_connectIndex = 0;
		private uint m_randomIndex = 0;

		private HsEncodePic m_hsEncodePic = null;
		public HsEncodePic hsEncodePic { get { return m_hsEncodePic; } }

		public delegate void DeniedHandler(AccessDenyReason accessDenyReason);
		public event DeniedHandler OnAccessDeniedEvent;

		public event Transmitter.EventHandler OnReadyEvent;
		public event Transmitter.EventHandler OnDisconnectEvent;
		public event Transmitter.EventHandler OnConnectEvent;
		public event Transmitter.EventHandler OnReconnectEvent;

		public delegate void ReceiveHsEncodePicDelegate(HsEncodePic hsEncodePic);
		public event ReceiveHsEncodePicDelegate OnReceiveHsEncodePicEvent;
		public delegate void ReceiveHsEncodeResultDelegate(bool isSucces, HsEncodeResult hsEncodeResult);
		public event ReceiveHsEncodeResultDelegate OnReceiveHsEncodeResultEvent;

		public VerifyTransceiver()
		{
			m_connectIps[0] = WebConfig.instance.firstVerifyIpEndpoint;
			m_connectIps[1] = WebConfig.instance.secondVerifyIpEndpoint;

			var random = new Random();
			// Random offset that chooses which endpoint is tried first; Random.Next is never
			// negative, so the conversion succeeds.
			m_randomIndex = Convert.ToUInt32(random.Next());
		}

		public bool Connect()
		{
			if(m_connectIndex >= MAX_CONNECT_IPENDPOINT)
			{
				return false;
			}
			
			// Example: randomIndex 7 gives 7 % 2 = 1, the second endpoint, then 8 % 2 = 0, the
			// first, so each endpoint is tried once per round.
			uint endPointIndex = (m_randomIndex + m_connectIndex) % MAX_CONNECT_IPENDPOINT;
			IPEndPoint endPoint = m_connectIps[endPointIndex];
			Solrotix.Tracer.WriteInfo(string.Format("Connecting {0}...", endPoint.ToString()));
			// Counted before connecting, so a failed attempt still uses up its turn.
			m_connectIndex++;


			var parameters = new TransmitterConnectParameters();
			parameters.isEncrypt = true;
			parameters.minorVersion = 1;
			parameters.bufferSize = 30;
			parameters.timeoutms = 10000;

			m_transmitter = new Transmitter();
			m_transmitter.OnCommandEvent += new Transmitter.CommandHandler(OnCommand);
			m_transmitter.OnAccessDeniedEvent += new Transmitter.DeniedHandler(OnAccessDenied);
			m_transmitter.OnReadyEvent += new Transmitter.EventHandler(OnReady);
			m_transmitter.OnDisconnectEvent += new Transmitter.EventHandler(OnDisconnect);
			m_transmitter.OnConnectEvent += new Transmitter.EventHandler(OnConnect);
			m_transmitter.OnReconnectEvent += new Transmitter.EventHandler(OnReconnect);

			m_transmitter.SetRemoteAddress(endPoint);
			
			bool result = IgsStatus.IGS_SUCCESS == m_transmitter.Connect(parameters);
			if (result)
			{
				// The timer runs only after a successful Connect; isConnectTimeout turns true 5000
				// ms later unless OnReady clears it first.
				m_connectTimer.Start(CONNECT_INTERVAL);
			}
			return result;
		}

		public void Disconnect()
		{
			// Needs a prior Connect, which creates the transmitter.
			m_transmitter.Disconnect();
		}

		public bool CanConnect()
		{
			return m_connectIndex < MAX_CONNECT_IPENDPOINT;
		}

		public bool Reconnect()
		{
			// continue retry
			m_connectIndex = 0;
			return Connect();
		}

		public void MainProcess()
		{
			if(null != m_transmitter)
			{
				m_transmitter.MainProcess();
			}
		}

		public bool isConnectTimeout
		{
			get
			{
				return m_connectTimer.ToBool();
			}
		}

		public bool isReady
		{
			get
			{
				// Reads from the transmitter created by Connect, so Connect must have run first.
				return m_transmitter.isReady;
			}
		}

		public bool isClosed
		{
			get
			{
				return m_transmitter.isClosed;
			}
		}
        
		// 請求驗證碼
		public void RequestToVerifyCode(string userName, uint code)
		{
			// Requests made before the connection is ready are dropped, not queued.
			if (!isReady)
			{
				return;
			}

			var info = new HsEncode();
			info.userName = userName;
			info.code = code;
			{
				var cmd = new Command((byte)LegacyVerifyProtocol.HS_GAME2C_ENCODE);
				cmd.WriteObject(info);
				m_transmitter.SendCommand(cmd);
			}
		}

		private void OnCommand(Bralefen.Common.Command command)
		{
			switch ((LegacyVerifyProtocol)command.type)
			{
				// 收到驗證碼圖片
				case LegacyVerifyProtocol.HS_GAME2C_ENCODE_PIC:
					{
						var encodePic = command.ReadObject<HsEncodePic>();
						// Keeps the latest picture so hsEncodePic returns it after the event.
						m_hsEncodePic = encodePic;
						if (null != OnReceiveHsEncodePicEvent)
						{
							OnReceiveHsEncodePicEvent(encodePic);
						}
					}
					break;

				// 驗證碼正確
				case LegacyVerifyProtocol.HS_GAME2C_ENCODE_SUCCESS:
					{
						Solrotix.Tracer.WriteVerbose("驗證碼驗證成功");
						var result = command.ReadObject<HsEncodeResult>();
						if (null != OnReceiveHsEncodeResultEvent)
						{
							OnReceiveHsEncodeResultEvent(true, result);
						}
					}
					break;

				// 驗證碼錯誤
				case LegacyVerifyProtocol.HS_GAME2C_ENCODE_FAILED:
					{
						Solrotix.Tracer.WriteVerbose("驗證碼驗證失敗");
						if (null != OnReceiveHsEncodeResultEvent)
						{
							// Failure carries no result object, so handlers get null and must rely
							// on the flag.
							OnReceiveHsEncodeResultEvent(false, null);
						}
					}
					break;

				default:
					Solrotix.Tracer.WriteError(string.Format("Unknown command : {0}", command.type));
					break;
			}
		}

		// 不允許登入原因有哪些
		private void OnAccessDenied(PERMISSION_TYPE pt)
		{
			Solrotix.Tracer.WriteWarn(string.Format("On access denied {0}", pt));
			if (null != OnAccessDeniedEvent)
			{
				// Passes the transmitter's value through to AccessDenyReason by numeric cast.
				OnAccessDeniedEvent((AccessDenyReason)pt);
			}
		}

		// 可以送 command
		private void OnReady()
		{
			Solrotix.Tracer.WriteVerbose("成功連線至 HSServer");
			// After Clear the timer reads false, so a ready connection is no longer reported as
			// timed out.
			m_connectTimer.Clear();
			
			if (null != OnReadyEvent)
			{
				OnReadyEvent();
			}
		}
		private void OnDisconnect()
		{
			Solrotix.Tracer.WriteVerbose("與 HSServer 連線中斷");
			if (null != OnDisconnectEvent)
			{
				OnDisconnectEvent();
			}
		}
		private void OnConnect()
		{
			Solrotix.Tracer.WriteVerbose("開始連線至 HSServer");
			if (null != OnConnectEvent)
			{
				OnConnectEvent();
			}
		}
		private void OnReconnect()
		{
			if (null != OnReconnectEvent)
			{
				OnReconnectEvent();
			}
		}
	}
}
