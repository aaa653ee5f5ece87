/*
 * Looks up the Purchaser entry at productToPurchaseIndex and buys it by its general ID, routing
 * NonConsumable and Consumable products to the matching method; other product types do nothing.
 */
using UnityEngine;

public class PurchaseItemButton : MonoBehaviour {

	public int productToPurchaseIndex;

	public void OnClick()
	{
		Purchasable purchasableProduct = Purchaser.instance.purchaseItems [productToPurchaseIndex];
		if (purchasableProduct.productType == UnityEngine.Purchasing.ProductType.NonConsumable)
		{
			Purchaser.instance.BuyNonConsumable (purchasableProduct.generalProductID);
		}
		if (purchasableProduct.productType == UnityEngine.Purchasing.ProductType.Consumable)
		{
			Purchaser.instance.BuyConsumable (purchasableProduct.generalProductID);
		}
	}
}
