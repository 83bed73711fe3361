/*
 * Loads the terms texts once and sets the player name through the server. GetTerms is a poll: it
 * returns true once TermsDtoStatic is filled. Otherwise it queues the caller's callback, and only
 * the first waiting caller starts the request. SetName sends the trimmed name and stores it on the
 * device only after the server accepts it.
 */
using System;
using JALNEDOR.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 設定:利用規約などの本文とプレイヤー名
/// </summary>
public class SettingManager : MonoBehaviour
{
    /// <summary>規約の本文(未取得なら null)</summary>
    public static TermsDto TermsDtoStatic = null;

    /// <summary>規約の取得後に呼ぶ処理</summary>
    private static Action termsLoaded = null;

    /// <summary>
    /// 規約の本文が取得済みか(未取得なら取得を始め、取得後に onLoaded を呼ぶ)
    /// </summary>
    /// <param name="onLoaded">取得後に呼ぶ処理(呼び出し側はもう一度自分を呼ぶ)</param>
    /// <returns>取得済みなら true</returns>
    public static bool GetTerms(Action onLoaded)
    {
        if (TermsDtoStatic != null)
        {
            return true;
        }

        // A non-null termsLoaded means a request is already in flight, so later callers only add
        // their callback.
        bool loading = termsLoaded != null;
        termsLoaded += onLoaded;
        if (!loading)
        {
            new JsonController<TermsJson>(Url.Setting("GetTerms"), (j) =>
            {
                TermsDtoStatic = j.termsDto;
                // The queue is copied and cleared before invoking. Any callback that calls
                // GetTerms again then finds TermsDtoStatic set and gets true.
                var loaded = termsLoaded;
                termsLoaded = null;
                if (loaded != null)
                {
                    loaded();
                }
            }, () =>
            {
                // On failure the queued callbacks are dropped unrun; the next GetTerms call starts
                // a fresh request.
                termsLoaded = null;
            }, "generate_id", MainManager.User.GenerateId);
        }
        return false;
    }

    /// <summary>
    /// 入力された名前をサーバーに送り、端末にも保存する
    /// </summary>
    /// <param name="input">名前の入力欄</param>
    /// <param name="success">保存できた後に呼ぶ処理</param>
    public void SetName(InputField input, Action success)
    {
        string userName = input.text.Trim();
        // A name that is blank after trimming, e.g. "  ", is not sent and success is not called.
        if (string.IsNullOrEmpty(userName))
        {
            return;
        }

        new JsonController<NameJson>(Url.Setting("SetName"), (j) =>
        {
            DataManager.Data = j.dataDto;
            // The trimmed name is saved locally only after the server replied, together with the
            // returned DataDto.
            SaveData.Name = userName;
            if (success != null)
            {
                success();
            }
        }, null, "generate_id", MainManager.User.GenerateId, "name", userName);
    }

    /// <summary>Setting/GetTerms の応答</summary>
    [Serializable]
    public class TermsJson : JsonBase
    {
        public TermsDto termsDto;
    }

    /// <summary>Setting/SetName の応答</summary>
    [Serializable]
    public class NameJson : JsonBase
    {
        public DataDto dataDto;
    }
}

/// <summary>
/// 利用規約・プライバシーポリシー・特定商取引法の本文
/// </summary>
[Serializable]
public class TermsDto
{
    public string terms_of_service;
    public string privacy_policy;
    public string specified_commercial_transaction_law;
}
