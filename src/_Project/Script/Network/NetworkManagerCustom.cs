using System.Collections;
using System.Collections.Generic;
using JALNEDOR.Json;
using UnityEngine;

/// <summary>
/// 通信対戦のマッチングと対戦中の接続(シーンを跨いで残る)
/// </summary>
public class NetworkManagerCustom : MonoBehaviour {
    /// <summary>今のマネージャー</summary>
    public static NetworkManagerCustom Instance;

    /// <summary>自分が先手か</summary>
    public bool isWhite;

    /// <summary>対戦に参加しているプレイヤー</summary>
    private static readonly List<NetworkPlayer> NetworkPlayerList = new List<NetworkPlayer>();

    /// <summary>マッチング中の画面(null:マッチングしていない)</summary>
    private MatchingManager matchingManager;

    /// <summary>相手を見せてから対戦を始めるまでの秒数</summary>
    private const float MatchingShowSeconds = 2f;

    private void Awake() {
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
        NetworkPlayerList.RemoveAll(p => p == null);
        NetworkPlayerList.Add(networkPlayer);
    }

    /// <summary>
    /// 両者の準備ができているか(CPU 相手なら常に true)
    /// </summary>
    public static bool GetReady() {
        if (BoardManager.NetCPU) {
            return true;
        }

        NetworkPlayerList.RemoveAll(p => p == null);
        if (NetworkPlayerList.Count < 2) {
            return false;
        }

        foreach (NetworkPlayer p in NetworkPlayerList) {
            if (p.isReady <= 0) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// マッチングの画面を開き、対戦相手と両者のデッキをサーバーに求める
    /// </summary>
    public void FindInternetMatch(MatchingManager matchingManager) {
        this.matchingManager = matchingManager;
        matchingManager.Open();

        new JsonController<DataJson>(JALNEDOR.Url.Data("GetMatching"), (j) => {
            // 途中でやめていたら何もしない
            if (this.matchingManager != matchingManager) {
                return;
            }
            if (!j.IsDeck()) {
                matchingManager.Cancel();
                return;
            }

            DataManager.DataJson = j;
            isWhite = Random.Range(0, 2) == 0;
            matchingManager.SetEnemy(j);
            StartCoroutine(StartGame());
        }, null, "generate_id", MainManager.User.GenerateId);
    }

    /// <summary>
    /// 相手を見せてから対戦を始める(人の相手に繋ぐ仕組みが無いので、相手の手は CPU が指す)
    /// </summary>
    private IEnumerator StartGame() {
        yield return new WaitForSeconds(MatchingShowSeconds);

        if (matchingManager == null) {
            yield break;
        }

        matchingManager = null;
        DataManager.GameStart(string.Empty, false, true, true);
    }

    /// <summary>
    /// マッチングをやめ、対戦の接続を切る
    /// </summary>
    public void Disconnect() {
        StopAllCoroutines();
        matchingManager = null;

        foreach (NetworkPlayer p in NetworkPlayerList) {
            if (p != null) {
                Destroy(p.gameObject);
            }
        }
        NetworkPlayerList.Clear();
    }
}
