using UnityEngine;
using Oblius.Assets.AllInOneAdnetworks;

public class PurchasingEvents : MonoBehaviour {


	//Purchasing event, call function RemoveAds into scene class ex:Scene Menu Or Overworld
	//use inspect to set function to this monobehaviours purchasingEvents function RemoveAds
	public void RemoveAds()
	{
        // This takes no arguments, so it ignores which product was bought.
        AdNetworksManager.instance.DisableAds();
        Debug.Log("BUYING REMOVE ADS");
	}
}
