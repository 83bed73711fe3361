/*
 * Describes the store products. ProductJson carries an array of ProductDto rows read from JSON,
 * and ToProductParameter turns those rows into ProductParameter objects for Unity IAP. Each
 * ProductParameter keeps a name and a ProductType. Depending on the platform it runs on, it also
 * registers at most one store-specific product id in its IDs collection.
 */
using System;

using UnityEngine;
using UnityEngine.Purchasing;

namespace JALNEDOR.Purchase {
    #region JSON
    [Serializable]
    public class ProductJson : JALNEDOR.Json.JsonBase {
        public ProductDto[] productList;
    }
    #endregion

    #region DTO
    [Serializable]
    public class ProductDto {
        public int id;
        public string productId;
        public int productType;
        public int price;
        public string priceEn;
        public int volume;
        public string spriteName;
        public string description;
        public string descriptionEn;
    }
    #endregion

    #region WRAP
    public class ProductParameter {
        public string Name { get; private set; }
        public ProductType ProductType { get; private set; }
        public IDs IDs { get; private set; }

        /// <summary>
        /// Only the key for the case matching the current Application.platform is added. On any
        /// other platform, or when that key is null or empty, IDs stays empty.
        /// </summary>
        public ProductParameter(string name, ProductType productType, string googlePlayProductKey,
            string appleAppStoreProductKey, string unityEditorProductKey) {
            Name = name;

            ProductType = productType;

            IDs = new IDs();
            switch (Application.platform) {
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.OSXEditor:
                    if (!string.IsNullOrEmpty(unityEditorProductKey)) {
                        IDs.Add(unityEditorProductKey, "UnityEditor");
                    }
                    break;
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.OSXPlayer:
                    if (!string.IsNullOrEmpty(googlePlayProductKey)) {
                        IDs.Add(googlePlayProductKey, "GooglePlay");
                    }
                    break;
                case RuntimePlatform.Android:
                    if (!string.IsNullOrEmpty(appleAppStoreProductKey)) {
                        IDs.Add(appleAppStoreProductKey, "AppleAppStore");
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns null for null or empty input. Otherwise it returns an array the same length as
        /// dto, and a null row leaves a null slot at the same index: three rows with the middle one
        /// null give [p0, null, p2].
        /// </summary>
        public static ProductParameter[] ToProductParameter(ProductDto[] dto) {
            if (dto == null || dto.Length == 0)
                return null;

            int count = dto.Length;

            ProductParameter[] resultArr = new ProductParameter[count];

            for (int i = 0; i < count; i++) {
                ProductDto temp = dto[i];

                if (temp == null) continue;

                // The same productId is used as the name and as both store keys. The integer
                // productType is cast straight to ProductType, so it must follow that enum's
                // numbering.
                resultArr[i] = new ProductParameter(temp.productId,
                    (ProductType) temp.productType,
                    temp.productId,
                    temp.productId,
                    "dummy");
            }

            return resultArr;
        }
    }
    #endregion
}
