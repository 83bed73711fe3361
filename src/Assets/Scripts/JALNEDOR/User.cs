/*
 * Keeps the user's generate ID in two places, a text file under FileExtensions.BasePath and
 * PlayerPrefs, and sends register and login requests to the server. Reading prefers the file and
 * falls back to PlayerPrefs. Writing goes to both stores and reads each one back only to log the
 * result. Register stores the ID from the server's reply before the caller's success callback
 * runs, and Login sends the stored ID. UserDto and UserJson describe the user data carried in the
 * reply.
 */
using JALNEDOR.Json;
using System;
using UnityEngine;

namespace JALNEDOR
{
    /// <summary>
    /// ユーザークラス
    /// </summary>
    public class User
    {
        /// <summary>
        /// ジェネレートIDセーブキー
        /// </summary>
        private const string GenerateIdKey = "JALNEDOR.User.UserManager.GenerateIdKey";
        
        /// <summary>
        /// ジェネレートID
        /// </summary>
        public string GenerateId
        {
            get
            {
                // Each read does file I/O and logging, so every access to GenerateId repeats that
                // work.
                string generateId = string.Empty;
                // テキストファイルから読み込む
                try
                {
                    // The path "GenerateId.txt" already holds ".txt", so ReadTextFile adds no
                    // suffix. A missing file returns empty and falls through to PlayerPrefs.
                    generateId = FileExtensions.ReadTextFile(GenerateIdFilePath);
                    if (!string.IsNullOrEmpty(generateId))
                    {
                        Debug.Log("GenerateId Read : "+GenerateIdFilePath);
                        Debug.Log("GenerateId : " + generateId);
                        return generateId;
                    }
                }
                catch(Exception exception)
                {
                    Debug.Log("GenerateId Write Failure : "+GenerateIdFilePath+"\n" + exception);
                }
                // テキストファイルから失敗した場合はPlayerPrefsから読み込む
                generateId = PlayerPrefs.GetString(GenerateIdKey, string.Empty);
                // The result is empty only when both stores are empty, and UserSample takes that
                // as having no ID and registers.
                if(string.IsNullOrEmpty(generateId))
                {
                    Debug.Log("GenerateId Write Failure : PlayerPrefs");
                }
                else
                {
                    Debug.Log("GenerateId Write Success : PlayerPrefs");
                    Debug.Log("GenerateId : " + generateId);
                }
                return generateId;
            }
            set
            {
                // Null is stored as empty, and an empty ID makes the getter report no ID at all.
                if (value == null)
                {
                    value = string.Empty;
                }
                Debug.Log("GenerateId : " + value);
                string generateId = string.Empty;
                // テキストファイルを保存する
                try
                {
                    // A failed file write is logged and does not stop the PlayerPrefs write below.
                    FileExtensions.WriteTextFile(GenerateIdFilePath, value);
                    generateId = FileExtensions.ReadTextFile(GenerateIdFilePath);
                    if(string.IsNullOrEmpty(generateId))
                    {
                        Debug.Log("GenerateId Write Failure : " + GenerateIdFilePath + "");
                    }
                    else
                    {
                        Debug.Log("GenerateId Write Success : " + GenerateIdFilePath + "");
                    }
                }
                catch(Exception exception)
                {
                    Debug.Log("GenerateId Write Failure : " + GenerateIdFilePath + "\n" + exception);
                }
                // PlayerPrefsに保存
                PlayerPrefs.SetString(GenerateIdKey, value);
                // Saves at once instead of waiting for PlayerPrefs to be written later.
                PlayerPrefs.Save();
                generateId = PlayerPrefs.GetString(GenerateIdKey, string.Empty);
                if (string.IsNullOrEmpty(generateId))
                {
                    Debug.Log("GenerateId Write Failure : PlayerPrefs");
                }
                else
                {
                    Debug.Log("GenerateId Write Success : PlayerPrefs");
                }
            }
        }

        /// <summary>
        /// ジェネレートIDファイルのパス
        /// </summary>
        private const string GenerateIdFilePath = "GenerateId.txt";

        /// <summary>
        /// IOSポスト
        /// </summary>
        public const string IOSPost = "iOS";

        /// <summary>
        /// IOS
        /// </summary>
        public const int IOS = 0;
    
        /// <summary>
        /// 登録
        /// </summary>
        /// <param name="success">登録時に行われる処理</param>
        /// <param name="failure">登録したが失敗した際に行われる処理</param>
        /// <returns></returns>
        public JsonController<UserJson> Register(Action<UserJson> success = null, Action failure = null)
        {
            // The wrapper saves json.user.generateId before calling the caller's callback, so that
            // callback already sees the new ID. failure is passed through unchanged.
            Action<UserJson> fetchSuccess = (UserJson json) =>
            {
                GenerateId = json.user.generateId;
                if(success!=null)
                {
                    success(json);
                }
            };
            // Both requests also send IOSPost with IOS as one more name and value pair.
            return new JsonController<UserJson>(Url.User("RegisterCustom"), fetchSuccess, failure,
                "language", Application.systemLanguage,
                "appVer", Application.version,
                "model", SystemInfo.deviceModel,
                IOSPost, IOS);
        }

        /// <summary>
        /// ログイン
        /// </summary>
        /// <param name="success">ログイン時に行われる処理</param>
        /// <param name="failure">ログインしたが失敗した際に行われる処理</param>
        /// <returns></returns>
        public JsonController<UserJson> Login(Action<UserJson> success = null, Action failure = null)
        {
            // GenerateId is read at call time. success is not wrapped, so login does not store an
            // ID again.
            return new JsonController<UserJson>(Url.User("LoginCustom"), success, failure,
                "generateId", GenerateId,
                "appVer", Application.version,
                "model", SystemInfo.deviceModel,
                IOSPost, IOS);
        }
    }

    /// <summary>
    /// ユーザーDTO
    /// </summary>
    [System.Serializable]
    public class UserDto
    {
        // id
        public int id;
        // ジェネレートID
        public string generateId;
        // パブリックID
        public string publicId;
        // 言語
        public string language;
        // 名前
        public string name;
        // リファラータイプ
        public int referrerType;
        // 登録日時
        public DateTime insertDateTime;
        // 登録日
        public DateTime insertDate;
        // 更新日時
        public DateTime updateDateTime;
        // 更新日
        public DateTime updateDate;
        // バージョン
        public string appVer;
        // モデル
        public string model;
    }

    /// <summary>
    /// ユーザージェソン
    /// </summary>
    [System.Serializable]
    public class UserJson : JsonBase
    {
        // ユーザーDTO
        public UserDto user;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="user"></param>
        public UserJson(UserDto user)
        {
            // user must not be null, because its id is set to 0 right away, whatever value it
            // held.
            this.user = user;
            this.user.id = 0;
        }
    }
}
