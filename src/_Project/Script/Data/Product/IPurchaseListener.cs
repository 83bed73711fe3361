namespace JALNEDOR.Purchase {
    /// <summary>
    /// PurchaseManager から課金の結果を受け取る
    /// </summary>
    public interface IPurchaseListener {
        /// <summary>商品一覧を取得し、ストアの初期化が済んだ</summary>
        void OnInitializeSeccess(ProductJson json);

        /// <summary>商品一覧の取得かストアの初期化に失敗した</summary>
        void OnInitializeFailed(string error);

        /// <summary>ストアで支払われた購入をサーバーに登録した</summary>
        void OnPurchaseSeccess(PurchaseJson purchaseJson);

        /// <summary>購入できなかった(支払われていない・登録に失敗した)</summary>
        void OnPurchaseFailed(string error);
    }
}
