// Stand-in for the Playfield peer-to-peer network (PFNetwork and its types): peers of one session on this machine find each other through small files in a shared folder (env GAME_PF_DIR) and talk over TCP on 127.0.0.1.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Playfield
{
	public enum PFNetworkMode
	{
		kPFNetworkModePeer
	}

	public enum PFPeerState
	{
		kPFPeerStateDisconnected,
		kPFPeerStateConnectPending,
		kPFPeerStateConnected
	}

	/// <summary>
	/// Turns the device's base id (no "_" in it) into the peer id others see.
	/// </summary>
	public delegate string PeerIdentifierGenerator(string baseId);

	public class PFNetworkConfig
	{
		public string SessionId = "com.playfield.test";
		public string DisplayName = "GUEST";
		public PFNetworkMode Mode = PFNetworkMode.kPFNetworkModePeer;
	}

	public class PFNetworkRoute
	{
		public bool Enabled { get; set; }
	}

	public class InternetRoute : PFNetworkRoute
	{
		static InternetRoute shared;

		public static InternetRoute SharedRoute()
		{
			return shared ?? (shared = new InternetRoute());
		}
	}

	public class PFPeer
	{
		public string DisplayName { get; internal set; }
		public PFPeerState State { get; internal set; }
	}

	/// <summary>
	/// Callbacks come on the main thread inside PFNetwork.Tick. A connection is accepted when any
	/// delegator accepts it.
	/// </summary>
	public interface PFNetworkDelegator
	{
		bool networkShouldAcceptConnection(PFNetwork network, string peerId);
		void networkPeerRouteChangedAvailability(PFNetwork network, string peerID, PFNetworkRoute route, bool available);
		void networkPeerChangedState(PFNetwork network, string peerID, PFPeerState state);
		void networkConnectionAttemptFailed(PFNetwork network, string peerID, string error);
		void networkReconnectionFailed(PFNetwork network, string peerID);
		void networkReceivedData(PFNetwork network, byte[] data, string peer);
		void networkWillShutdown(PFNetwork network);
	}

	/// <summary>
	/// Callbacks of the game's peer logic about one peer, as the network reports it.
	/// </summary>
	public interface PeerStatusDelegator
	{
		void peerAppeared(string peerID);
		void peerDisappeared(string peerID);
		bool peerShouldAcceptConnection(string peerID);
		void connectionWithPeerFailed(string peerID);
		void peerConnected(string peerID);
		void peerConnectionPending(string peerID);
		void peerDisconnected(string peerID);
	}

	/// <summary>
	/// Each started network listens on a TCP port of 127.0.0.1 and, while Available, writes
	/// "&lt;peer id&gt;.peer" (id, name, session, port, process id) into the shared folder. Frames on
	/// a link: a type byte, then Hello (id, name, session), Accept, Refuse, Dup, or Data
	/// (length-prefixed bytes). When two peers connect to each other at once, the link opened by
	/// the smaller id stays.
	/// </summary>
	public class PFNetwork
	{
		const byte HELLO = 1, ACCEPT = 2, REFUSE = 3, DUP = 4, DATA = 5;

		class Link
		{
			public string PeerId;
			public TcpClient Tcp;
			public bool Outgoing, Established, Dead;
			public int Gen;
		}

		class Entry
		{
			public string Name;
			public int Port;
		}

		static PFNetwork shared;
		public static PeerIdentifierGenerator PeerIdentifierGenerator { get; set; }

		readonly List<PFNetworkDelegator> delegators = new List<PFNetworkDelegator>();
		readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
		readonly Queue<Action> events = new Queue<Action>();
		readonly Dictionary<string, PFPeer> peers = new Dictionary<string, PFPeer>();
		readonly Dictionary<string, Link> links = new Dictionary<string, Link>();
		Dictionary<string, Entry> found = new Dictionary<string, Entry>();
		TcpListener listener;
		string localId, displayName, sessionId;
		int port, gen;
		bool available;
		long nextScan;

		public static PFNetwork SharedNetwork()
		{
			return shared ?? (shared = new PFNetwork());
		}

		public static string UniqueDeviceId
		{
			get { return Environment.GetEnvironmentVariable("GAME_DEVICE_ID") ?? SystemInfo.deviceUniqueIdentifier; }
		}

		public static string SystemIdentifier()
		{
			byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(UniqueDeviceId));
			return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
		}

		static string Folder
		{
			get { return Environment.GetEnvironmentVariable("GAME_PF_DIR") ?? Path.Combine(Path.GetTempPath(), "game-pf"); }
		}

		string AnnounceFile
		{
			get { return Path.Combine(Folder, localId + ".peer"); }
		}

		public bool Initialized { get; private set; }

		public bool Available
		{
			get { return available; }
			set
			{
				available = value;
				Announce();
			}
		}

		public void AddDelegator(PFNetworkDelegator delegator)
		{
			if (!delegators.Contains(delegator))
				delegators.Add(delegator);
		}

		public void RemoveDelegator(PFNetworkDelegator delegator)
		{
			delegators.Remove(delegator);
		}

		public void Startup(PFNetworkConfig config)
		{
			Startup(config.SessionId, config.DisplayName, config.Mode);
		}

		public void Startup(string sessionId, string displayName, PFNetworkMode mode)
		{
			if (Initialized)
				Shutdown();
			gen++;
			this.sessionId = sessionId;
			this.displayName = displayName;
			string baseId = SystemIdentifier();
			localId = PeerIdentifierGenerator != null ? PeerIdentifierGenerator(baseId) : baseId;
			listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			port = ((IPEndPoint)listener.LocalEndpoint).Port;
			TcpListener own = listener;
			int g = gen;
			StartThread(() =>
			{
				try
				{
					while (true)
						StartReader(new Link { Tcp = own.AcceptTcpClient(), Gen = g });
				}
				catch (Exception)
				{
				}
			});
			found = new Dictionary<string, Entry>();
			nextScan = 0;
			Initialized = true;
			Announce();
		}

		public void Shutdown()
		{
			if (!Initialized)
				return;
			foreach (PFNetworkDelegator d in delegators.ToList())
				d.networkWillShutdown(this);
			foreach (Link link in links.Values)
				Close(link);
			links.Clear();
			peers.Clear();
			found.Clear();
			listener.Stop();
			Initialized = false;
			gen++;
			Announce();
		}

		/// <summary>
		/// Runs the queued socket events, each followed by the delegator callbacks it caused, and,
		/// looks for peers in the shared folder (every 0.3 s) first.
		/// </summary>
		public void Tick()
		{
			if (Initialized && Environment.TickCount64 >= nextScan)
			{
				nextScan = Environment.TickCount64 + 300;
				Scan();
			}
			while (true)
			{
				while (events.Count > 0)
					events.Dequeue()();
				Action action;
				if (!inbox.TryDequeue(out action))
					break;
				action();
			}
		}

		public HashSet<string> AvailablePeers()
		{
			return new HashSet<string>(found.Keys.Where(id => !ConnectedPeers().Contains(id)));
		}

		public HashSet<string> ConnectedPeers()
		{
			return new HashSet<string>(links.Values.Where(l => l.Established).Select(l => l.PeerId));
		}

		public PFPeer PeerForID(string peerId)
		{
			PFPeer peer;
			return peerId != null && peers.TryGetValue(peerId, out peer) ? peer : null;
		}

		public void EnableRoute(PFNetworkRoute route)
		{
			route.Enabled = true;
		}

		public void Connect(string peerId, PFNetworkRoute route)
		{
			if (!Initialized || peerId == null || links.ContainsKey(peerId))
				return;
			Link link = new Link { PeerId = peerId, Outgoing = true, Gen = gen };
			links[peerId] = link;
			SetState(peerId, PFPeerState.kPFPeerStateConnectPending);
			Entry entry;
			try
			{
				if (!found.TryGetValue(peerId, out entry))
					throw new IOException("peer not found");
				link.Tcp = new TcpClient();
				link.Tcp.Connect(IPAddress.Loopback, entry.Port);
				Send(link, HELLO, w => { w.Write(localId); w.Write(displayName ?? ""); w.Write(sessionId ?? ""); });
				StartReader(link);
			}
			catch (Exception)
			{
				inbox.Enqueue(() => OnClosed(link));
			}
		}

		public void Disconnect(string peerId)
		{
			Link link;
			if (peerId != null && links.TryGetValue(peerId, out link))
				OnClosed(link);
		}

		public void DisconnectAll()
		{
			foreach (Link link in links.Values.ToList())
				OnClosed(link);
		}

		/// <summary>
		/// Sends bytes to a connected peer; the messenger uses it.
		/// </summary>
		internal void SendData(string peerId, byte[] data)
		{
			Link link;
			if (peerId != null && links.TryGetValue(peerId, out link) && link.Established)
				Send(link, DATA, w => { w.Write(data.Length); w.Write(data); });
		}

		void StartThread(Action body)
		{
			new Thread(() => body()) { IsBackground = true }.Start();
		}

		void StartReader(Link link)
		{
			StartThread(() =>
			{
				try
				{
					BinaryReader r = new BinaryReader(link.Tcp.GetStream());
					while (true)
					{
						byte type = r.ReadByte();
						if (type == HELLO)
						{
							string id = r.ReadString(), name = r.ReadString(), session = r.ReadString();
							inbox.Enqueue(() => OnHello(link, id, name, session));
						}
						else if (type == DATA)
						{
							byte[] data = r.ReadBytes(r.ReadInt32());
							inbox.Enqueue(() => OnData(link, data));
						}
						else
						{
							inbox.Enqueue(() => OnReply(link, type));
						}
					}
				}
				catch (Exception)
				{
				}
				inbox.Enqueue(() => OnClosed(link));
			});
		}

		void Send(Link link, byte type, Action<BinaryWriter> body)
		{
			try
			{
				lock (link)
				{
					BinaryWriter w = new BinaryWriter(link.Tcp.GetStream());
					w.Write(type);
					if (body != null)
						body(w);
					w.Flush();
				}
			}
			catch (Exception)
			{
			}
		}

		bool Live(Link link)
		{
			return !link.Dead && link.Gen == gen && Initialized;
		}

		void Close(Link link)
		{
			link.Dead = true;
			if (link.Tcp != null)
				link.Tcp.Close();
		}

		void OnHello(Link link, string id, string name, string session)
		{
			if (!Live(link) || session != sessionId)
			{
				Close(link);
				return;
			}
			link.PeerId = id;
			Remember(id, name);
			Link old;
			if (links.TryGetValue(id, out old))
			{
				if (old.Outgoing && !old.Established && string.CompareOrdinal(localId, id) < 0)
				{
					Send(link, DUP, null);
					Close(link);
					return;
				}
				links.Remove(id);
				Close(old);
				if (old.Established)
					SetState(id, PFPeerState.kPFPeerStateDisconnected);
			}
			links[id] = link;
			bool accept = false;
			foreach (PFNetworkDelegator d in delegators.ToList())
				accept |= d.networkShouldAcceptConnection(this, id);
			if (!Live(link))
				return;
			if (accept)
			{
				Send(link, ACCEPT, null);
				link.Established = true;
				SetState(id, PFPeerState.kPFPeerStateConnected);
			}
			else
			{
				links.Remove(id);
				Send(link, REFUSE, null);
				Close(link);
			}
		}

		void OnReply(Link link, byte type)
		{
			if (!Live(link))
				return;
			if (type == ACCEPT)
			{
				link.Established = true;
				SetState(link.PeerId, PFPeerState.kPFPeerStateConnected);
			}
			else if (type == DUP)
			{
				Close(link);
			}
			else
			{
				OnClosed(link);
			}
		}

		void OnData(Link link, byte[] data)
		{
			if (!Live(link) || !link.Established)
				return;
			foreach (PFNetworkDelegator d in delegators.ToList())
				d.networkReceivedData(this, data, link.PeerId);
		}

		/// <summary>
		/// The end of a link: a connected peer becomes Disconnected; an attempt of ours that was
		/// never accepted fails.
		/// </summary>
		void OnClosed(Link link)
		{
			if (!Live(link))
				return;
			Close(link);
			Link current;
			if (link.PeerId == null || !links.TryGetValue(link.PeerId, out current) || current != link)
				return;
			links.Remove(link.PeerId);
			if (link.Established || link.Outgoing)
				SetState(link.PeerId, PFPeerState.kPFPeerStateDisconnected, !link.Established);
		}

		void SetState(string id, PFPeerState state, bool attemptFailed = false)
		{
			Remember(id, null).State = state;
			int g = gen;
			events.Enqueue(() =>
			{
				if (g != gen)
					return;
				foreach (PFNetworkDelegator d in delegators.ToList())
				{
					if (attemptFailed)
						d.networkConnectionAttemptFailed(this, id, "connection failed");
					else
						d.networkPeerChangedState(this, id, state);
				}
			});
		}

		PFPeer Remember(string id, string name)
		{
			PFPeer peer;
			if (!peers.TryGetValue(id, out peer))
				peers[id] = peer = new PFPeer { DisplayName = id };
			if (!string.IsNullOrEmpty(name))
				peer.DisplayName = name;
			return peer;
		}

		void Announce()
		{
			try
			{
				if (localId == null)
					return;
				if (Initialized && available)
				{
					Directory.CreateDirectory(Folder);
					string temp = AnnounceFile + ".tmp";
					File.WriteAllLines(temp, new[] { localId, displayName ?? "", sessionId ?? "", port.ToString(), Environment.ProcessId.ToString() });
					File.Move(temp, AnnounceFile, true);
				}
				else
				{
					File.Delete(AnnounceFile);
				}
			}
			catch (IOException)
			{
			}
		}

		/// <summary>
		/// A peer appears when its file shows up (or names a new port) and disappears when it goes.
		/// </summary>
		void Scan()
		{
			Dictionary<string, Entry> now = new Dictionary<string, Entry>();
			string[] files = Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.peer") : new string[0];
			foreach (string file in files)
			{
				try
				{
					string[] lines = File.ReadAllLines(file);
					if (lines[0] != localId && lines[2] == sessionId && Alive(int.Parse(lines[4])))
						now[lines[0]] = new Entry { Name = lines[1], Port = int.Parse(lines[3]) };
				}
				catch (Exception)
				{
				}
			}
			Dictionary<string, Entry> before = found;
			found = now;
			foreach (KeyValuePair<string, Entry> pair in before)
			{
				Entry e;
				if (!now.TryGetValue(pair.Key, out e) || e.Port != pair.Value.Port)
					Availability(pair.Key, false);
			}
			foreach (KeyValuePair<string, Entry> pair in now)
			{
				Entry e;
				if (!before.TryGetValue(pair.Key, out e) || e.Port != pair.Value.Port)
				{
					Remember(pair.Key, pair.Value.Name);
					Availability(pair.Key, true);
				}
			}
		}

		void Availability(string id, bool isAvailable)
		{
			int g = gen;
			events.Enqueue(() =>
			{
				if (g != gen)
					return;
				foreach (PFNetworkDelegator d in delegators.ToList())
					d.networkPeerRouteChangedAvailability(this, id, InternetRoute.SharedRoute(), isAvailable);
			});
		}

		static bool Alive(int pid)
		{
			try
			{
				using (System.Diagnostics.Process p = System.Diagnostics.Process.GetProcessById(pid))
					return !p.HasExited;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
