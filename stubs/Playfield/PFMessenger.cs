// Stand-in for the Playfield messenger (PFMessenger, PFPortableData): named messages with portable data, carried as bytes over PFNetwork.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Playfield
{
	public delegate void PFMessageHandler(string message, PFPortableData data, string sender);

	public interface PFMessengerDelegator
	{
		void PFUnhandledMessage(string message, PFPortableData data, string sender);
	}

	/// <summary>
	/// A list of items: strings, numbers, bools, null, and dictionaries (string keys) and lists of
	/// those. A received dictionary is a Dictionary&lt;string, object&gt;, a list a List&lt;object&gt;.
	/// </summary>
	public class PFPortableData
	{
		public List<object> Items { get; private set; }

		PFPortableData()
		{
			Items = new List<object>();
		}

		public static PFPortableData PortableData()
		{
			return new PFPortableData();
		}

		public void AddItem(object item)
		{
			Items.Add(item);
		}

		public object ItemAtIndex(int index)
		{
			return Items[index];
		}

		internal void Write(BinaryWriter w)
		{
			WriteValue(w, Items);
		}

		internal static PFPortableData Read(BinaryReader r)
		{
			PFPortableData data = new PFPortableData();
			data.Items.AddRange((List<object>)ReadValue(r));
			return data;
		}

		static void WriteValue(BinaryWriter w, object value)
		{
			if (value == null)
				w.Write((byte)0);
			else if (value is string)
			{
				w.Write((byte)1);
				w.Write((string)value);
			}
			else if (value is int)
			{
				w.Write((byte)2);
				w.Write((int)value);
			}
			else if (value is long)
			{
				w.Write((byte)3);
				w.Write((long)value);
			}
			else if (value is bool)
			{
				w.Write((byte)4);
				w.Write((bool)value);
			}
			else if (value is IDictionary)
			{
				IDictionary dict = (IDictionary)value;
				w.Write((byte)5);
				w.Write(dict.Count);
				foreach (DictionaryEntry entry in dict)
				{
					w.Write(entry.Key.ToString());
					WriteValue(w, entry.Value);
				}
			}
			else if (value is IEnumerable && !(value is string))
			{
				List<object> list = ((IEnumerable)value).Cast<object>().ToList();
				w.Write((byte)6);
				w.Write(list.Count);
				foreach (object item in list)
					WriteValue(w, item);
			}
			else if (value is IConvertible && value.GetType().IsPrimitive)
			{
				w.Write((byte)7);
				w.Write(Convert.ToDouble(value));
			}
			else
			{
				w.Write((byte)1);
				w.Write(value.ToString());
			}
		}

		static object ReadValue(BinaryReader r)
		{
			switch (r.ReadByte())
			{
				case 1: return r.ReadString();
				case 2: return r.ReadInt32();
				case 3: return r.ReadInt64();
				case 4: return r.ReadBoolean();
				case 5:
				{
					Dictionary<string, object> dict = new Dictionary<string, object>();
					for (int n = r.ReadInt32(); n > 0; n--)
						dict[r.ReadString()] = ReadValue(r);
					return dict;
				}
				case 6:
				{
					List<object> list = new List<object>();
					for (int n = r.ReadInt32(); n > 0; n--)
						list.Add(ReadValue(r));
					return list;
				}
				case 7: return r.ReadDouble();
				default: return null;
			}
		}
	}

	/// <summary>
	/// While Enabled, it listens to the shared network and hands each received message to the
	/// handler registered for its name, or to the Delegator when none is.
	/// </summary>
	public class PFMessenger : PFNetworkDelegator
	{
		static PFMessenger shared;
		readonly Dictionary<string, PFMessageHandler> handlers = new Dictionary<string, PFMessageHandler>();
		bool enabled;

		public PFMessengerDelegator Delegator { get; set; }

		public static PFMessenger SharedMessenger()
		{
			return shared ?? (shared = new PFMessenger());
		}

		public bool Enabled
		{
			get { return enabled; }
			set
			{
				enabled = value;
				if (value)
					PFNetwork.SharedNetwork().AddDelegator(this);
				else
					PFNetwork.SharedNetwork().RemoveDelegator(this);
			}
		}

		public void RegisterMessage(string message, PFMessageHandler handler)
		{
			handlers[message] = handler;
		}

		public void UnregisterMessageHandler(PFMessageHandler handler)
		{
			foreach (string key in handlers.Where(p => p.Value == handler).Select(p => p.Key).ToList())
				handlers.Remove(key);
		}

		public void sendMessage(string message, PFPortableData data, string peerId)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter w = new BinaryWriter(stream);
			w.Write(message);
			(data ?? PFPortableData.PortableData()).Write(w);
			w.Flush();
			PFNetwork.SharedNetwork().SendData(peerId, stream.ToArray());
		}

		void PFNetworkDelegator.networkReceivedData(PFNetwork network, byte[] bytes, string peer)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(bytes));
			string message = r.ReadString();
			PFPortableData data = PFPortableData.Read(r);
			PFMessageHandler handler;
			if (handlers.TryGetValue(message, out handler))
				handler(message, data, peer);
			else if (Delegator != null)
				Delegator.PFUnhandledMessage(message, data, peer);
		}

		bool PFNetworkDelegator.networkShouldAcceptConnection(PFNetwork network, string peerId)
		{
			return false;
		}

		void PFNetworkDelegator.networkPeerRouteChangedAvailability(PFNetwork network, string peerID, PFNetworkRoute route, bool available)
		{
		}

		void PFNetworkDelegator.networkPeerChangedState(PFNetwork network, string peerID, PFPeerState state)
		{
		}

		void PFNetworkDelegator.networkConnectionAttemptFailed(PFNetwork network, string peerID, string error)
		{
		}

		void PFNetworkDelegator.networkReconnectionFailed(PFNetwork network, string peerID)
		{
		}

		void PFNetworkDelegator.networkWillShutdown(PFNetwork network)
		{
		}
	}
}
