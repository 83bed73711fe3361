/*
 * Keeps one manager alive across scenes, finds or creates an internet match through Unity's
 * matchmaker, and falls back to a CPU opponent if no second player arrives in time.
 * FindInternetMatch opens the matching screen, lists matches (OnMatchList joins the first or
 * creates one) and starts WaitOpponent. WaitOpponent then picks who moves first, waits for the
 * opponent's public id, asks the server for matching data and hands off to StartGame. The
 * matchingManager field is the shared state: Disconnect and StartGame clear it, and the server
 * reply compares it with a copy taken before the request. Players are added to a static list whose
 * null entries are pruned whenever it is counted.
 */
using System.Collections;
using System.Collections.Generic;
using JALNEDOR.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

/// <summary>
/// 通信対戦のマッチングと対戦中の接続(シーンを跨いで残る)
/// </summary>
public class NetworkManagerCustom : NetworkManager {
    /// <summary>今のマネージャー</summary>
    public static NetworkManagerCustom Instance;

    /// <summary>自分が先手か</summary>
    public bool isWhite;

    /// <summary>対戦に参加しているプレイヤー</summary>
    private static readonly List<NetworkPlayer> NetworkPlayerList = new List<NetworkPlayer>();

    /// <summary>マッチング中の画面(null:マッチングしていない)</summary>
    private MatchingManager matchingManager;

    /// <summary>人の相手を待つ秒数(過ぎたら CPU が相手をする)</summary>
    private const float MatchingWaitSeconds = 20f;

    /// <summary>相手を見せてから対戦を始めるまでの秒数</summary>
    private const float MatchingShowSeconds = 2f;

    private void Awake() {
        // A later copy destroys itself, so the first instance and its connection survive scene
        // loads.
        if (Instance != null && Instance != this) {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// 対戦に参加したプレイヤーを加える
    /// </summary>
    public static void AddNetworkPlayerList(NetworkPlayer networkPlayer) {
        NetworkPlayerList.Add(networkPlayer);
    }

    /// <summary>
    /// 残っているプレイヤーが皆準備できているか(CPU 相手なら常に true)
    /// </summary>
    public static bool GetReady() {
        // The count check matters because TrueForAll on an empty list returns true.
        return BoardManager.NetCPU || (PlayerCount() > 0 && NetworkPlayerList.TrueForAll(p => p.isReady > 0));
    }

    private static int PlayerCount() {
        // Unity objects that were destroyed compare equal to null, so players whose objects are
        // gone are dropped before counting.
        NetworkPlayerList.RemoveAll(p => p == null);
        return NetworkPlayerList.Count;
    }

    /// <summary>
    /// マッチングの画面を開き、マッチメイカーで人の相手を探す
    /// </summary>
    public void FindInternetMatch(MatchingManager matchingManager) {
        this.matchingManager = matchingManager;
        matchingManager.Open();

        StartMatchMaker();
        matchMaker.ListMatches(0, 10, string.Empty, true, 0, 0, OnMatchList);
        StartCoroutine(WaitOpponent());
    }

    /// <summary>
    /// 空いている対戦があれば入り、無ければ作って相手を待つ
    /// </summary>
    public override void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matchList) {
        base.OnMatchList(success, extendedInfo, matchList);

        // A failed listing is treated like an empty one, so this side creates a two-player match
        // and waits as host.
        if (success && matchList.Count > 0) {
            matchMaker.JoinMatch(matchList[0].networkId, string.Empty, string.Empty, string.Empty, 0, 0, OnMatchJoined);
        } else {
            matchMaker.CreateMatch(matchName, 2, true, string.Empty, string.Empty, string.Empty, 0, 0, OnMatchCreate);
        }
    }

    /// <summary>
    /// 二人揃うのを待ち、揃わなければ CPU を相手にして、両者のデッキをサーバーに求める
    /// </summary>
    private IEnumerator WaitOpponent() {
        // Polls once a frame; started at time 3, it gives up at 23 unless two players are counted
        // first.
        float endTime = Time.time + MatchingWaitSeconds;
        while (Time.time < endTime && PlayerCount() < 2) {
            yield return null;
        }

        bool netCPU = PlayerCount() < 2;
        if (netCPU) {
            // With no human opponent, any match this side created or joined is dropped before
            // playing the CPU.
            StopHost();
            StopMatchMaker();
        }
        // 人が相手なら対戦を作った側が先手
        isWhite = netCPU ? Random.Range(0, 2) == 0 : NetworkServer.active;
        // 人が相手ならその公開 ID が届くまで待つ
        NetworkPlayer enemy = netCPU ? null : NetworkPlayerList.Find(p => !p.isLocalPlayer);
        // The opponent's id stays empty until its value arrives, so the request below is held back
        // until then.
        while (enemy != null && enemy.id == string.Empty) {
            yield return null;
        }

        // Captured so the reply can tell whether this matching was cancelled or replaced
        // meanwhile.
        MatchingManager m = matchingManager;
        new JsonController<DataJson>(JALNEDOR.Url.Data("GetMatching"), (j) => {
            // 途中でやめていたら何もしない
            if (matchingManager != m) {
                return;
            }
            // Without a deck in the reply the matching is cancelled and no game starts.
            if (!j.IsDeck()) {
                m.Cancel();
                return;
            }

            DataManager.DataJson = j;
            m.SetEnemy(j);
            StartCoroutine(StartGame(netCPU));
        }, null, "generate_id", MainManager.User.GenerateId, "enemy_public_id", netCPU ? null : enemy.id);
    }

    /// <summary>
    /// 相手を見せてから対戦を始める
    /// </summary>
    private IEnumerator StartGame(bool netCPU) {
        yield return new WaitForSeconds(MatchingShowSeconds);

        // Cleared so a later Disconnect or reply no longer treats this matching as in progress.
        matchingManager = null;
        DataManager.GameStart(string.Empty, false, true, netCPU);
    }

    /// <summary>
    /// 相手が切断した(ホスト側)
    /// </summary>
    public override void OnServerDisconnect(NetworkConnection conn) {
        base.OnServerDisconnect(conn);
        OpponentDisconnect();
    }

    /// <summary>
    /// ホストとの接続が切れた(参加側)
    /// </summary>
    public override void OnClientDisconnect(NetworkConnection conn) {
        base.OnClientDisconnect(conn);
        OpponentDisconnect();
    }

    private static void OpponentDisconnect() {
        // Only a running net game with a live board is told about the disconnect.
        if (BoardManager.NetPlay && BoardManager.Instance != null) {
            BoardManager.Instance.gameInfo.NetDisconnect(true);
        }
    }

    /// <summary>
    /// マッチングをやめ、対戦の接続を切る
    /// </summary>
    public void Disconnect() {
        // Stopping coroutines ends any wait, and clearing the field makes a server reply still in
        // flight return early.
        StopAllCoroutines();
        matchingManager = null;
        StopHost();
        StopMatchMaker();
    }
}
