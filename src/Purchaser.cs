using System;
using UnityEngine;
using UnityEngine.Purchasing;

[Serializable]
public class Purchasable
{
    /// <summary>
    /// Only this ID and productType are used by PurchaseItemButton to start a purchase.
    /// </summary>
    public string generalProductID;
    public string appleProductID;
    public string googleProductID;
    public string localizedPrice;
    public string localizedPriceString;
    public string currency;
    public float valueToAdd = 0;
    //Type of Product, Consumable : Can be purchased multiple times, Non-Consumable : Can be purchased Once
    public ProductType productType;
    public PurchaseEvent onSuccesfulPurchase;
}

/// <summary>
/// This non-generic subclass lets Unity serialize the event and show it in the inspector.
/// </summary>
[Serializable]
public class PurchaseEvent : UnityEngine.Events.UnityEvent<Purchasable>
{
}

/// <summary>
/// Asks the store for a product and, once it is paid, invokes that product's onSuccesfulPurchase.
/// </summary>
public class Purchaser : SingletonMono<Purchaser>
{
    public Purchasable[] purchaseItems;

    public void BuyConsumable(string productId)
    {
        Buy(productId);
    }

    public void BuyNonConsumable(string productId)
    {
        Buy(productId);
    }

    void Buy(string productId)
    {
        foreach (var item in purchaseItems) {
            if (item.generalProductID == productId && Store.Purchase(productId)) {
                item.onSuccesfulPurchase.Invoke(item);
            }
        }
    }
}
