/*
 * Holds one catalogue entry read from JSON: store ids for several platforms, a dollar price and a
 * store product type.
 */
using UnityEngine.Purchasing;
using App42_SimpleJSON;

public class PurchaseProduct
{
    /// <summary>
    /// Maps 0, 1 and 2 to Consumable, NonConsumable and Subscription; any other number is logged
    /// and treated as Consumable.
    /// </summary>
    public static ProductType StringToProductType(int productType)
    {
        if (productType == 0)
        {
            return ProductType.Consumable;
        }
        else if (productType == 1)
        {
            return ProductType.NonConsumable;
        }
        else if (productType == 2)
        {
            return ProductType.Subscription;
        }

        Utils.LogRed("StringToProductType() unknown value.");
        return ProductType.Consumable;
    }

    public decimal usd;
    public string productId;
    public string productIdMac;
    public string productIdTizen;
    public ProductType type;

    public PurchaseProduct()
    {
    }

    public void FromJSONObject(JSONClass jsonObj)
    {
        productId = jsonObj["pid"];
        productIdMac = jsonObj["pidmac"];
        productIdTizen = jsonObj["pidtizen"];
        type = StringToProductType(jsonObj["type"].AsInt);
        // usd is read with AsInt, so it holds a whole number.
        usd = jsonObj["usd"].AsInt;
    }
}
