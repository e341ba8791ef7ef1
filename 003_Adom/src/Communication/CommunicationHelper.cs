/*
 * Wires two processes together with .NET Remoting over named IPC channels. The server side
 * registers a channel on port ADOM_SERVER and publishes a singleton ICommunicationService at
 * comService. The client side registers ADOM_CLIENT and publishes a singleton Notifier at notfer.
 * Each side reaches the other through GetCommunicationService or GetNotifier, which build a proxy
 * and ping it, returning null when the other end is not listening. A side must call its SetUp
 * method before the other can connect, and its CleanUp method finds the channel again by the name
 * set in its properties.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;

namespace Telsavex.ADOM.Common.Communication
{
	public static class CommunicationHelper
	{
		private const string SERVER_PORT_NAME = "ADOM_SERVER";
		private const string SERVER_CHANNEL_NAME = SERVER_PORT_NAME + " channel";
		private const string CLIENT_PORT_NAME = "ADOM_CLIENT";
		private const string CLIENT_CHANNEL_NAME = CLIENT_PORT_NAME + " Channel";

		private const string NOTIFIER_URI = "notfer";
		private const string COMMUNICATION_SERVICE_URI = "comService";

		private static readonly string NOTIFIER_URL = "ipc" + "://" + CLIENT_PORT_NAME + "/" + NOTIFIER_URI;
		private static readonly string COMMUNICATION_SERVICE_URL = "ipc" + "://" + SERVER_PORT_NAME + "/" + COMMUNICATION_SERVICE_URI;

		/// <summary>
		/// Each access builds a new proxy and does a round trip, and may return null, so callers
		/// should keep the result and check it.
		/// </summary>
		public static Notifier Notifier { get { return GetNotifier(); } }
		public static ICommunicationService CommunicationService { get { return GetCommunicationService(); } }

		private static IServerChannelSinkProvider GetServerChannelSinkProvider()
		{
			BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
			// At Low filter level the server formatter deserializes only the restricted type set
			// Remoting allows at that level.
			provider.TypeFilterLevel = TypeFilterLevel.Low;
			return provider;
		}

		private static IClientChannelSinkProvider GetClientChannelSinkProvider()
		{
			return new BinaryClientFormatterSinkProvider();
		}

		private static IDictionary GetServerChannelProperties()
		{
			IDictionary result = new Hashtable();

			result["portName"] = SERVER_PORT_NAME;
			result["ref"] = "ipc";
			// With exclusiveAddressUse off, the pipe is not claimed exclusively, and
			// authorizedGroup Everyone lets any local account connect to it.
			result["exclusiveAddressUse"] = "false";
			result["authorizedGroup"] = "Everyone";
			result["name"] = SERVER_CHANNEL_NAME;

			return result;
		}

		private static IDictionary GetClientChannelProperties()
		{
			IDictionary result = new Hashtable();

			result["portName"] = CLIENT_PORT_NAME;
			result["ref"] = "ipc";
			result["authorizedGroup"] = "Everyone";
			result["exclusiveAddressUse"] = "false";
			result["name"] = CLIENT_CHANNEL_NAME;

			return result;
		}

		private static IChannel GetServerChannel()
		{
			// Both channels get client and server sinks, so each process can receive calls and
			// also call out on the same channel.
			return new IpcChannel(GetServerChannelProperties(), GetClientChannelSinkProvider(), GetServerChannelSinkProvider());
		}

		private static IChannel GetClientChannel()
		{
			return new IpcChannel(GetClientChannelProperties(), GetClientChannelSinkProvider(), GetServerChannelSinkProvider());
		}

		public static void SetUpClientSide<NotifierType>() where NotifierType : Notifier
		{
			ChannelServices.RegisterChannel(GetClientChannel(), false);
			// In Singleton mode one NotifierType instance serves every incoming call.
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(NotifierType), NOTIFIER_URI, WellKnownObjectMode.Singleton);
		}

		public static void CleanUpClientSide()
		{
			// A side that was never set up has no channel under this name, and cleanup then does
			// nothing.
			IChannel channel = ChannelServices.GetChannel(CLIENT_CHANNEL_NAME);
			if (channel != null)
			{
				ChannelServices.UnregisterChannel(channel);
			}
		}

		public static void SetUpServerSide<CommunicationServiceType>() where CommunicationServiceType : MarshalByRefObject, ICommunicationService
		{
			ChannelServices.RegisterChannel(GetServerChannel(), false);
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(CommunicationServiceType), COMMUNICATION_SERVICE_URI, WellKnownObjectMode.Singleton);
		}

		public static void CleanUpServerSide()
		{
			IChannel channel = ChannelServices.GetChannel(SERVER_CHANNEL_NAME);
			if (channel != null)
			{
				ChannelServices.UnregisterChannel(channel);
			}
		}

		public static Notifier GetNotifier()
		{
			try
			{
				// Activator.GetObject does not contact the other process; Ping forces the first
				// real call so an absent listener shows up here.
				Notifier result = (Notifier)Activator.GetObject(typeof(Notifier), NOTIFIER_URL);
				result.Ping();
				return result;
			}
			catch (Exception ex)
			{
				// A RemotingException is taken to mean the other side is not running and returns
				// null without logging; any other exception is logged and also yields null.
				if (ex is RemotingException)
				{
					// this might be a legitimate exception
					// because the server might not be running
					return null;
				}

				LogHelper.LogError(ex);
				return null;
			}
		}

		public static ICommunicationService GetCommunicationService()
		{
			// Unlike GetNotifier, proxy creation sits outside the try, so an exception from
			// GetObject reaches the caller.
			ICommunicationService result = (ICommunicationService)Activator.GetObject(typeof(ICommunicationService), COMMUNICATION_SERVICE_URL);
			try
			{
				result.Ping();
				return result;
			}
			catch (Exception ex)
			{
				if (ex is RemotingException)
				{
					// this might be a legitimate exception
					// because the server might not be running
					return null;
				}

				LogHelper.LogError(ex);
				return null;
			}
		}
	}
}
