using System;

namespace JALNEDOR.FeedBack
{
    /// <summary>
    /// ご意見をサーバーに送る(メールを開く FeedBackManager とは別)
    /// </summary>
    public static class FeedBackManager
    {
        /// <summary>
        /// ご意見を送る
        /// </summary>
        /// <param name="generateId">ユーザーの generate_id</param>
        /// <param name="category">ご意見の種類</param>
        /// <param name="text">本文</param>
        /// <param name="appVersion">アプリのバージョン</param>
        /// <param name="success">通信成功時に呼ばれる関数(null 可)</param>
        /// <param name="failure">通信失敗時に呼ばれる関数(null 可)</param>
        public static Json.JsonController<Json.JsonBase> Send(string generateId, int category, string text, string appVersion, Action<Json.JsonBase> success, Action failure)
        {
            return new Json.JsonController<Json.JsonBase>(Url.FeedBack("Send"), success, failure,
                "generate_id", generateId, "category", category, "text", text, "app_ver", appVersion);
        }
    }
}
