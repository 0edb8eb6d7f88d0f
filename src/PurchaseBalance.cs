/*
 * Loads the product catalogue once from iap.json in streaming assets, turning each element of the
 * iap array into a PurchaseProduct. GetProducts returns that same list object.
 */
using UnityEngine;
using System.Collections.Generic;
using App42_SimpleJSON;

public class PurchaseBalance
{
    private List<PurchaseProduct> products;
    private static PurchaseBalance instance;

    public static PurchaseBalance Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PurchaseBalance();
                instance.Init();
            }
            return instance;
        }
    }

    /// <summary>
    /// Runs once, from the first Instance access. Products keep the order they have in the file.
    /// </summary>
    private void Init()
    {
        // Load products from JSON.
        products = new List<PurchaseProduct>();
        string jsonString = IOWrapper.ReadFileStreaming("iap.json");
        JObject parsedJSON = JObject.Parse(jsonString);

        string productsNodename = "iap";
        for (int i = 0; i < parsedJSON[productsNodename].Count; i++)
        {
            PurchaseProduct product = new PurchaseProduct();
            product.FromJSONObject(parsedJSON[productsNodename][i].AsObject);
            products.Add(product);
        }
    }

    public List<PurchaseProduct> GetProducts()
    {
        return products;
    }
}
