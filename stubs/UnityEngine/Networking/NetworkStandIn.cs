// The UNet stand-in's host side (not Unity API): lets a test play the other side of an online match on this host.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Networking;

namespace UnityEngine.StandIn
{
    public static class NetworkStandIn
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static int s_NextConnection = 1;

        /// <summary>The connection of the other side, while it is joined.</summary>
        public static NetworkConnection Remote { get; private set; }

        static NetworkStandIn()
        {
            Engine.Resetting += () => Remote = null;
        }

        /// <summary>The other side joins the running host: OnServerConnect, then OnServerAddPlayer makes its (non-local) player object, whose CmdId sends that public id as the other phone's player does on start; the object is returned.</summary>
        public static GameObject JoinRemotePlayer(string publicId)
        {
            NetworkManager manager = NetworkManager.singleton;
            if (manager == null || !NetworkServer.active) throw new InvalidOperationException("No UNet host is running.");
            var conn = new NetworkConnection { connectionId = s_NextConnection++, address = "remote" };
            Remote = conn;
            manager.OnServerConnect(conn);
            manager.OnServerAddPlayer(conn, 0);
            foreach (var p in NetworkServer.s_Players)
            {
                if (p.Key != conn) continue;
                foreach (var b in p.Value.GetComponents<NetworkBehaviour>()) Call(b, "CmdId", publicId);
                return p.Value;
            }
            return null;
        }

        /// <summary>The other side's connection drops: the host's OnServerDisconnect.</summary>
        public static void RemoteLeaves()
        {
            if (Remote == null || NetworkManager.singleton == null) return;
            NetworkConnection conn = Remote;
            Remote = null;
            conn.Disconnect();
            NetworkManager.singleton.OnServerDisconnect(conn);
        }

        /// <summary>Runs a [Command] or [ClientRpc] method of that object here, as the other side's call reaches this host; the [SyncVar]s it changes fire their hooks.</summary>
        public static object Call(NetworkBehaviour behaviour, string method, params object[] args)
        {
            MethodInfo m = null;
            for (Type t = behaviour.GetType(); t != null && m == null; t = t.BaseType)
            {
                foreach (MethodInfo c in t.GetMethods(Members | BindingFlags.DeclaredOnly))
                {
                    if (c.Name == method && c.GetParameters().Length == args.Length) { m = c; break; }
                }
            }
            if (m == null) throw new ArgumentException("No method " + method + " on " + behaviour.GetType().Name);
            var before = new List<KeyValuePair<FieldInfo, object>>();
            foreach (FieldInfo f in SyncVars(behaviour.GetType())) before.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(behaviour)));
            object result;
            try { result = m.Invoke(behaviour, args); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            foreach (var b in before)
            {
                object now = b.Key.GetValue(behaviour);
                if (Equals(now, b.Value)) continue;
                b.Key.SetValue(behaviour, b.Value);
                RunHook(behaviour, b.Key, now);
                b.Key.SetValue(behaviour, now);
            }
            return result;
        }

        private static IEnumerable<FieldInfo> SyncVars(Type type)
        {
            for (Type t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Members | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(SyncVarAttribute), false)) yield return f;
                }
            }
        }

        private static void RunHook(NetworkBehaviour behaviour, FieldInfo field, object value)
        {
            string hook = field.GetCustomAttribute<SyncVarAttribute>()?.hook;
            if (string.IsNullOrEmpty(hook)) return;
            for (Type t = behaviour.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(hook, Members | BindingFlags.DeclaredOnly, null, new[] { field.FieldType }, null);
                if (m == null) continue;
                try { m.Invoke(behaviour, new[] { value }); }
                catch (TargetInvocationException e) { throw e.InnerException ?? e; }
                return;
            }
        }
    }
}
