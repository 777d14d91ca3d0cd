using System;
using System.Collections.Generic;

/// <summary>
/// Maps each product to its store id: "com.sledrun." plus the product name in lower case.
/// </summary>
public static class IAPAndroidProductIdDict
{
    public static readonly Dictionary<IAPProductEnum, string> ProductEnumToProductId = Build();

    private static Dictionary<IAPProductEnum, string> Build()
    {
        var dict = new Dictionary<IAPProductEnum, string>();
        foreach (IAPProductEnum product in Enum.GetValues(typeof(IAPProductEnum)))
        {
            dict.Add(product, "com.sledrun." + product.ToString().ToLowerInvariant());
        }
        return dict;
    }
}
