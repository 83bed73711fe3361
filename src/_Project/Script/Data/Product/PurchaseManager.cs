/*
 * Connects the server's product list to the platform store. Initialize fetches the list, registers
 * each product with Unity IAP and waits for StoreListener.OnInitialized to keep the store
 * controller. Purchase needs both the list and the controller. Each store payment arrives in
 * ProcessPurchase, is sent to the server by SetPurchase, and is confirmed to the store only after
 * the server replies. All results go to the listener from the latest Initialize call.
 */
using UnityEngine.Purchasing;

namespace JALNEDOR.Purchase {
    /// <summary>
    /// 課金:サーバーの商品一覧をストアに登録し、ストアで支払われた購入をサーバーに登録する
    /// </summary>
    public static class PurchaseManager {
        /// <summary>結果を知らせる相手</summary>
        private static IPurchaseListener listener;

        private static string generateId;

        /// <summary>サーバーの商品一覧</summary>
        private static ProductJson productJson;

        /// <summary>初期化済みのストア(未初期化なら null)</summary>
        private static IStoreController storeController;

        /// <summary>ストアからの知らせを受けるもの</summary>
        private static readonly StoreListener storeListener = new StoreListener();

        /// <summary>
        /// 商品一覧をサーバーから取得してストアを初期化する(済んでいれば結果だけ知らせる)
        /// </summary>
        /// <param name="listener">結果を知らせる相手</param>
        /// <param name="generateId">ユーザーの generate_id</param>
        public static void Initialize(IPurchaseListener listener, string generateId) {
            // Replaced on every call, so replies from requests started earlier go to the newest
            // listener.
            PurchaseManager.listener = listener;
            PurchaseManager.generateId = generateId;

            // A repeat call with both already set reports success at once without a new request.
            if (storeController != null && productJson != null) {
                listener.OnInitializeSeccess(productJson);
                return;
            }

            new Json.JsonController<ProductJson>(Url.Purchase("GetProductList"), (json) => {
                ProductParameter[] parameters = ProductParameter.ToProductParameter(json.productList);
                // With no usable products, productJson is not stored, so a later Initialize
                // fetches the list again.
                if (parameters == null) {
                    PurchaseManager.listener.OnInitializeFailed("productList is empty");
                    return;
                }

                // Stored before the store is ready; Purchase still refuses until OnInitialized
                // sets storeController.
                productJson = json;
                var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
                foreach (var p in parameters) {
                    // Null entries from the conversion are not registered with the store.
                    if (p != null) {
                        builder.AddProduct(p.Name, p.ProductType, p.IDs);
                    }
                }
                // The outcome arrives later through StoreListener, not through this callback.
                UnityPurchasing.Initialize(storeListener, builder);
            }, () => {
                PurchaseManager.listener.OnInitializeFailed("GetProductList");
            }, "generate_id", generateId);
        }

        /// <summary>
        /// ストアで購入を始める(結果はストアの答えの後に知らせる)
        /// </summary>
        /// <param name="index">商品一覧の何番目か(1から)</param>
        public static void Purchase(int index) {
            if (storeController == null || productJson == null) {
                listener.OnPurchaseFailed("not initialized");
                return;
            }
            // index is 1-based, e.g. 3 reads productList[2]; 0, a value above the length, or a
            // null entry is rejected.
            if (index < 1 || index > productJson.productList.Length || productJson.productList[index - 1] == null) {
                listener.OnPurchaseFailed("no product " + index);
                return;
            }

            // Nothing is reported here; the result comes through ProcessPurchase or
            // OnPurchaseFailed.
            storeController.InitiatePurchase(productJson.productList[index - 1].productId);
        }

        /// <summary>
        /// ストアで支払われた購入をサーバーに登録し、済んだらストアの保留を解く
        /// </summary>
        private static void SetPurchase(Product product) {
            new Json.JsonController<PurchaseJson>(Url.Purchase("SetPurchase"), (json) => {
                // Confirmed only after the server records the purchase. On failure the transaction
                // stays pending in the store, which Unity IAP delivers to ProcessPurchase again on
                // a later initialization.
                storeController.ConfirmPendingPurchase(product);
                listener.OnPurchaseSeccess(json);
            }, () => {
                listener.OnPurchaseFailed("SetPurchase");
            }, "generate_id", generateId, "productId", product.definition.id, "transactionId", product.transactionID);
        }

        /// <summary>
        /// ストアからの知らせ
        /// </summary>
        private class StoreListener : IStoreListener {
            public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
                // The controller is stored before the listener is told, so a Purchase call made
                // from the success callback works.
                storeController = controller;
                listener.OnInitializeSeccess(productJson);
            }

            public void OnInitializeFailed(InitializationFailureReason error) {
                listener.OnInitializeFailed(error.ToString());
            }

            public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
                SetPurchase(e.purchasedProduct);
                // Pending keeps the transaction open until ConfirmPendingPurchase runs in
                // SetPurchase.
                return PurchaseProcessingResult.Pending;
            }

            public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
                listener.OnPurchaseFailed(reason.ToString());
            }
        }
    }
}
