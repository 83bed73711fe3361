/*
 * Networked player object that syncs moves, resignation, readiness and a public id between peers.
 * The static Instance is set only for the local player, and the static helpers reach the server
 * through its commands. The server writes SyncVars, and changes to posMove trigger Move on clients
 * so that the other side replays the move. Resignation is relayed by the server to all clients
 * through an RPC.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class NetworkPlayer : NetworkBehaviour {
    /// <summary>
    /// Stays null until OnStartLocalPlayer runs, so every static helper does nothing before then.
    /// </summary>
    public static NetworkPlayer Instance;

    private const char  Split = '_';

    /// <summary>
    /// When the server changes this value, clients run Move with the new string.
    /// </summary>
    [SyncVar(hook = "Move")] private string posMove = string.Empty;
    [SyncVar] public int isReady;
    [SyncVar] public string id = string.Empty;

    private void Awake() {
        DontDestroyOnLoad(gameObject);
        NetworkManagerCustom.AddNetworkPlayerList(this);
    }

    public override void OnStartLocalPlayer() {
        base.OnStartLocalPlayer();

        Instance = this;

        if (isLocalPlayer) {
            SetId(SaveData.PublicId);
        }
    }

    //For Server
    [Client]
    public static void SetMove(int i, int x, int y, bool myMove) {
        // Runs before the early return, so the ready counter drops on every call, including calls
        // for moves that are not ours.
        SetReady(false);

        if (Instance == null || !myMove)
            return;

        // Encodes the move as "i_x_y", e.g. i=3, x=4, y=5 gives "3_4_5".
        StringBuilder sb = new StringBuilder();
        sb.Append(i);
        sb.Append(Split);
        sb.Append(x);
        sb.Append(Split);
        sb.Append(y);

        Instance.CmdPosMove(sb.ToString());
    }

    [Command]
    private void CmdPosMove(string s) {
        posMove = s;
    }

    [Client]
    public void Move(string s) {
        // The local player already applied its own move, so only the remote copy replays it.
        if (isLocalPlayer || BoardManager.Instance == null)
            return;
        
        // Data로 변환
        string[] ss = s.Split(Split);
        List<int> ii = new List<int>();
        for (int i = 0, count = ss.Length; i < count; i++) {
            // Each part must be an integer, or int.Parse throws; only the first three values are
            // used.
            ii.Add(int.Parse(ss[i].ToString()));
        }
        StartCoroutine(BoardManager.Instance.NetMoveCoroutine(ii[0], ii[1], ii[2], false));
    }

    // For Sever<~>Client
    [Client]
    public static void Resign() {
        if (Instance == null)
            return;

        Instance.CmdResign();
    }
    
    [Command]
    private void CmdResign() {
        // Sent to every client; the one that resigned ignores it in RpcResign.
        RpcResign();
    }

    [ClientRpc]
    public void RpcResign() {
        if (isLocalPlayer || BoardManager.Instance == null)
            return;

        BoardManager.Instance.gameInfo.NetResign(true);
    }

    [Client]
    public static void SetReady(bool isReady) {
        if (Instance == null)
            return;

        Instance.CmdReady(isReady);
    }

    [Command]
    private void CmdReady(bool isReady) {
        // Acts as a counter rather than a flag: true adds 1 and false subtracts 1, so repeated
        // false calls push it below zero.
        this.isReady = this.isReady + (isReady ? 1 : -1);
    }

    [Client]
    public static void SetId(string id) {
        if (Instance == null)
            return;

        Instance.CmdId(id);
    } 

    [Command]
    private void CmdId(string id) {
        this.id = id;
    }
}
