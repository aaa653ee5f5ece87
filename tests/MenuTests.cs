/*
 * Checks the menu's shop and remove-ads buttons: coins saved before a restart pay for skins,
 * choices survive Game.Restart, and the purchase holds only after Store.PayNext.
 */
using System.Linq;
using Oblius.Assets.AllInOneAdnetworks;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class MenuTests
{
    static string Selected(ItemType type)
    {
        return Singleton<ShopController>.instance.GetCurrentItemId(type);
    }

    [Fact]
    public void ShopBuysWithCoinsSelectsOwnedSkinsAndKeepsThemAfterARestart()
    {
        Game.Start();
        // Saved before Restart so the program reads them as it starts.
        DataManager.instance.Save(7, "coins");
        DataManager.instance.Save(1, "levelOpened");
        Game.Restart();

        Game.Run("press Shop", "press Ball 1_gold");
        Assert.Equal("1_gold", Selected(ItemType.BALL));
        // Buying 1_gold takes 5 of the 7 coins and closes the shop.
        Assert.Equal(2, GameplayController.instance.coins);
        Assert.Empty(Object.FindObjectsOfType<ShopPanel>());

        // With 2 coins left, 1_fixed stays unbought: the selection, the coins and the open shop
        // are unchanged.
        Game.Run("press Shop", "press Slicer 1_fixed");
        Assert.Equal("0_default", Selected(ItemType.SLICER));
        Assert.Equal(2, GameplayController.instance.coins);
        Assert.NotEmpty(Object.FindObjectsOfType<ShopPanel>());

        // Choosing 1_gold again, already owned, costs nothing.
        Game.Run("press Ball 0_default", "press Shop", "press Ball 1_gold");
        Assert.Equal("1_gold", Selected(ItemType.BALL));
        Assert.Equal(2, GameplayController.instance.coins);
        Assert.Empty(Object.FindObjectsOfType<ShopPanel>());

        Game.Restart();
        Assert.Equal("1_gold", Selected(ItemType.BALL));
        Game.Run("press Play");
        Assert.All(Object.FindObjectsOfType<Ball>(), b => Assert.Equal("GoldBall(Clone)", b.gameObject.name));
        Assert.Contains(Object.FindObjectsOfType<Slicer>().Single().gameObject.name, new[] { "Straight(Clone)", "Corner(Clone)" });
    }

    [Fact]
    public void RemoveAdsIsBoughtOnlyWhenTheStorePays()
    {
        Game.Start();
        // The billing stub answers unpaid unless PayNext came first.
        Game.Run("press RemoveAds");
        Assert.False(AdNetworksManager.instance.adsDisabled);

        Store.PayNext();
        Game.Run("press RemoveAds");
        Assert.True(AdNetworksManager.instance.adsDisabled);
    }

    [Fact]
    public void BackButtonClosesTheShop()
    {
        Game.Start();
        Game.Run("press Shop", "back");
        Assert.Empty(Object.FindObjectsOfType<ShopPanel>());
    }
}
