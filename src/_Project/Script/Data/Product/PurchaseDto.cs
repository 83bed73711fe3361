/*
 * Serializable purchase record holding transaction and product ids; status defaults to -1 unless
 * the JSON sets it.
 */
using System;


namespace JALNEDOR.Purchase {
    #region JSON
    [Serializable]
    public class PurchaseJson : JALNEDOR.Json.JsonBase {
        public int id;
        public string transactionId;
        public string productId;
        public int status = -1;
    }
    #endregion
}
