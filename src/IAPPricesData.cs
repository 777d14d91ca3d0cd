/*
 * Keeps localized store prices for the in-app products, falling back to caller-supplied defaults.
 */
using System.Collections.Generic;
using QUADETRA.QUADETRAUtils;
using QUADETRA.POAIAP;
using System;

public static class IAPPricesData {

    private static Dictionary<IAPProductEnum, string> productEnumToProductId;
    private static Dictionary<string, string> productIdToProductPrice;
    private static bool isInitialized = false;

    /// <summary>
    /// Runs once. isInitialized is set right after the request, so later calls return at once and
    /// their callback is never passed on.
    /// </summary>
    public static void Init(Action callback = null) {
        if(isInitialized)
            return;

        productIdToProductPrice = new Dictionary<string, string>();

        productEnumToProductId = IAPAndroidProductIdDict.ProductEnumToProductId;

        // Hands the empty price dictionary and the callback to IAP.RequestProductPrices.
        IAP.RequestProductPrices(productIdToProductPrice, callback);
        isInitialized = true;
    }

    /// <summary>
    /// Returns defaultPrice before Init or when no price is stored for the product's id. A product
    /// missing from the enum-to-id map throws KeyNotFoundException.
    /// </summary>
    public static string GetLocalPrice(IAPProductEnum product, string defaultPrice) {
        if(productIdToProductPrice == null || productEnumToProductId == null)
            return defaultPrice;

        string productId = productEnumToProductId[product];

        return productIdToProductPrice.ContainsKey(productId) ? productIdToProductPrice[productId] : defaultPrice;
    }
}
