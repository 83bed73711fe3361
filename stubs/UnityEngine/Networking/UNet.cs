// Stand-in for Unity's UNet HLAPI (UnityEngine.Networking) and its matchmaker, with no other machine: this program is always the host,
// [Command] and [ClientRpc] methods are plain calls, the matchmaker lists no match, and nobody joins unless a test plays the other side (NetworkStandIn).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using UnityEngine.StandIn;

namespace UnityEngine.Networking
{
    /// <summary>
    /// SyncVar fields are never sent to other machines and their hooks are never called, unlike
    /// UNet, whose weaver does both. StartHost makes a local connection, and OnClientConnect adds
    /// the player by calling the singleton's OnServerAddPlayer directly. NetworkServer keeps each
    /// player object with its connection in one static list, which numPlayers counts and an engine
    /// reset clears. The matchmaker answers one frame later from coroutines.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { public string hook; }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { public int channel; }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { public int channel; }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientAttribute : Attribute { }

    public class NetworkConnection
    {
        public int connectionId;
        public string address;
        public bool isReady;
        public bool isConnected = true;
        public virtual void Disconnect() => isConnected = false;
    }

    public class NetworkClient
    {
        public NetworkConnection connection { get; internal set; }
        public bool isConnected => connection != null && connection.isConnected;
        public void Disconnect() { if (connection != null) connection.Disconnect(); }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isLocalPlayer { get; internal set; }
        public bool isServer { get; internal set; }
        public bool isClient { get; internal set; }
        public bool hasAuthority { get; internal set; }
        public NetworkConnection connectionToClient { get; internal set; }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
    }

    public static class ClientScene
    {
        public static bool Ready(NetworkConnection conn) { conn.isReady = true; return true; }
        /// <summary>
        /// This calls the singleton's OnServerAddPlayer at once, where UNet sends a message to the
        /// server; with no singleton it returns false.
        /// </summary>
        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
        {
            if (NetworkManager.singleton == null) return false;
            NetworkManager.singleton.OnServerAddPlayer(readyConn, playerControllerId);
            return true;
        }
    }

    public static class NetworkServer
    {
        internal static NetworkConnection s_LocalConnection;
        internal static readonly List<KeyValuePair<NetworkConnection, GameObject>> s_Players = new List<KeyValuePair<NetworkConnection, GameObject>>();

        public static bool active { get; internal set; }

        static NetworkServer()
        {
            Engine.Resetting += () => { s_Players.Clear(); s_LocalConnection = null; active = false; };
        }

        /// <summary>Makes player the player object of conn: local on the host's own connection, otherwise the other side's; then its OnStart... calls.</summary>
        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            // Only a null player is refused here, whereas UNet also refuses a player object that
            // has no NetworkIdentity.
            if (player == null) return false;
            s_Players.Add(new KeyValuePair<NetworkConnection, GameObject>(conn, player));
            bool local = conn == s_LocalConnection;
            foreach (var b in player.GetComponents<NetworkBehaviour>())
            {
                b.isServer = true;
                b.isClient = true;
                b.isLocalPlayer = local;
                b.hasAuthority = local;
                b.connectionToClient = conn;
            }
            foreach (var b in player.GetComponents<NetworkBehaviour>()) b.OnStartServer();
            foreach (var b in player.GetComponents<NetworkBehaviour>()) b.OnStartClient();
            if (local)
            {
                foreach (var b in player.GetComponents<NetworkBehaviour>()) b.OnStartLocalPlayer();
            }
            return true;
        }

        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            for (int i = s_Players.Count - 1; i >= 0; i--)
            {
                if (s_Players[i].Key != conn) continue;
                if (s_Players[i].Value != null) Object.Destroy(s_Players[i].Value);
                s_Players.RemoveAt(i);
            }
        }

        internal static void Shutdown()
        {
            foreach (var p in s_Players)
            {
                if (p.Value != null) Object.Destroy(p.Value);
            }
            s_Players.Clear();
            s_LocalConnection = null;
            active = false;
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public GameObject playerPrefab;
        public string matchName = "default";
        public uint matchSize = 4;
        public NetworkMatch matchMaker;
        public MatchInfo matchInfo;
        public List<MatchInfoSnapshot> matches;
        public NetworkClient client;
        public bool isNetworkActive;

        public int numPlayers
        {
            get
            {
                int n = 0;
                foreach (var p in NetworkServer.s_Players)
                {
                    if (p.Value != null) n++;
                }
                return n;
            }
        }

        private void Awake() { singleton = this; }

        public void StartMatchMaker()
        {
            singleton = this;
            if (matchMaker == null) matchMaker = gameObject.AddComponent<NetworkMatch>();
        }

        public void StopMatchMaker()
        {
            if (matchMaker != null) Destroy(matchMaker);
            matchMaker = null;
            matchInfo = null;
            matches = null;
        }

        public virtual NetworkClient StartHost(MatchInfo info)
        {
            matchInfo = info;
            return StartHost();
        }

        /// <summary>Starts the server and the local client on this machine, then adds the local player as UNet does.</summary>
        public virtual NetworkClient StartHost()
        {
            singleton = this;
            NetworkServer.Shutdown();
            NetworkServer.active = true;
            isNetworkActive = true;
            OnStartHost();
            OnStartServer();
            var conn = new NetworkConnection { connectionId = 0, address = "localClient" };
            NetworkServer.s_LocalConnection = conn;
            client = new NetworkClient { connection = conn };
            OnStartClient(client);
            OnServerConnect(conn);
            OnClientConnect(conn);
            return client;
        }

        public virtual NetworkClient StartClient(MatchInfo info)
        {
            matchInfo = info;
            return StartClient();
        }

        /// <summary>A client with no host to reach: it starts, then is disconnected on the next frame.</summary>
        public virtual NetworkClient StartClient()
        {
            singleton = this;
            isNetworkActive = true;
            var conn = new NetworkConnection { connectionId = 0, address = "host" };
            client = new NetworkClient { connection = conn };
            OnStartClient(client);
            StartCoroutine(LostConnection(conn));
            return client;
        }

        /// <summary>
        /// The connection drops one frame after StartClient, where UNet would try to reach the
        /// host; the default OnClientDisconnect then calls StopClient.
        /// </summary>
        private IEnumerator LostConnection(NetworkConnection conn)
        {
            yield return null;
            conn.Disconnect();
            OnClientDisconnect(conn);
        }

        public void StopHost()
        {
            OnStopHost();
            StopServer();
            StopClient();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            NetworkServer.Shutdown();
            isNetworkActive = false;
        }

        public void StopClient()
        {
            OnStopClient();
            if (client != null) client.Disconnect();
            client = null;
            isNetworkActive = NetworkServer.active;
        }

        public virtual void OnStartHost() { }
        public virtual void OnStopHost() { }
        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient(NetworkClient client) { }
        public virtual void OnStopClient() { }
        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) => NetworkServer.DestroyPlayersForConnection(conn);

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (playerPrefab == null)
            {
                Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
                return;
            }
            // The player always spawns at the origin; UNet's NetworkManager first asks
            // GetStartPosition for a registered start position.
            var player = (GameObject)Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
            NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
        }

        public virtual void OnClientConnect(NetworkConnection conn)
        {
            ClientScene.Ready(conn);
            ClientScene.AddPlayer(conn, 0);
        }

        public virtual void OnClientDisconnect(NetworkConnection conn) => StopClient();

        public virtual void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (success) StartHost(matchInfo);
        }

        public virtual void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matchList) => matches = matchList;

        public virtual void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (success) StartClient(matchInfo);
        }

        public virtual void OnDestroyMatch(bool success, string extendedInfo) { }

        public virtual void OnDropConnection(bool success, string extendedInfo) { }
    }
}

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { Invalid = ulong.MaxValue }
    public enum NodeID : ushort { Invalid = 0 }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
        public string address { get; internal set; }
        public int port { get; internal set; }
        public NetworkID networkId { get; internal set; }
        public NodeID nodeId { get; internal set; }
        public bool usingRelay { get; internal set; }
    }

    public class MatchInfoSnapshot
    {
        public NetworkID networkId { get; internal set; }
        public string name { get; internal set; }
        public int maxSize { get; internal set; }
        public int currentSize { get; internal set; }
        public bool isPrivate { get; internal set; }
    }

    /// <summary>The matchmaker: answers on the next frame; it never lists a match, so a created match is never joined.</summary>
    public class NetworkMatch : MonoBehaviour
    {
        public delegate void BasicResponseDelegate(bool success, string extendedInfo);
        public delegate void DataMatchDelegate<T>(bool success, string extendedInfo, T responseData);

        private static ulong s_NextId = 1;

        private Coroutine Answer(Action answer) => StartCoroutine(Later(answer));

        private static IEnumerator Later(Action answer)
        {
            yield return null;
            answer();
        }

        /// <summary>
        /// No service is queried: the list is always empty, so OnMatchList leaves matches empty.
        /// </summary>
        public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults,
            int eloScoreTarget, int requestDomain, DataMatchDelegate<List<MatchInfoSnapshot>> callback)
            => Answer(() => callback?.Invoke(true, string.Empty, new List<MatchInfoSnapshot>()));

        public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress,
            string privateClientAddress, int eloScoreForMatch, int requestDomain, DataMatchDelegate<MatchInfo> callback)
        {
            // Built locally with no service call; ids come from a static counter that no engine
            // reset clears.
            var info = new MatchInfo { address = "127.0.0.1", port = 7777, networkId = (NetworkID)s_NextId++, nodeId = (NodeID)1, usingRelay = true };
            return Answer(() => callback?.Invoke(true, string.Empty, info));
        }

        /// <summary>
        /// Every join fails with "Match not found", so OnMatchJoined never starts a client.
        /// </summary>
        public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress,
            int eloScoreForClient, int requestDomain, DataMatchDelegate<MatchInfo> callback)
            => Answer(() => callback?.Invoke(false, "Match not found", null));

        public Coroutine DestroyMatch(NetworkID netId, int requestDomain, BasicResponseDelegate callback)
            => Answer(() => callback?.Invoke(true, string.Empty));

        public Coroutine DropConnection(NetworkID netId, NodeID dropNodeId, int requestDomain, BasicResponseDelegate callback)
            => Answer(() => callback?.Invoke(true, string.Empty));
    }
}
