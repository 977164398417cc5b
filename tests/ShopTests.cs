/*
 * Each test boots a fresh device folder, waits for the lobby and drives the shops with Player.Exec
 * commands (click, swipe, key, dump), asserting on the printed dump text. ToAvatarShop sets the
 * records a run would leave and opens the avatar shop; ToGoldShop goes one step further, through
 * the avatar shop's button. Run prints a command's output and then lets a second pass, so billing
 * and offer-wall log lines can be asserted from its result while the next dump reads the settled
 * UI. The device path is kept so a test can boot the same folder again and check what was saved.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The avatar shop and the gold shop, from the player's start: lobby -> avatar shop -> gold shop.
// Costumes (gamedata.pb): Jelly (owned at start), Cherry 3,000 gold at 1,000m, Mint, Lemon free at
// 500m. Cash items: 10, 55 (bonus 10%), 120 (bonus 20%) diamonds. The lobby's jelly gathers some gold.
public class ShopTests
{
	/// <summary>
	/// Folder of the most recent ToAvatarShop call; each call overwrites it, so a reboot check must
	/// read it before opening the shops again.
	/// </summary>
	static string device;

	static AvatarShopUI ToAvatarShop(uint maxScore = 0, uint gold = 0)
	{
		// A new folder per call means every test starts from a user with no saved progress.
		device = Path.Combine(Path.GetTempPath(), "jellybubble-shops-" + Guid.NewGuid().ToString("N"));
		Player.Boot(device);
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "LobbyScene", 20));
		var shop = GameObject.Find("UI Root").GetComponent<AvatarShopUI>();
		Assert.True(Player.WaitUntil(() => shop.IsReady(), 5));
		// records a run would have left
		UserDataManager.instance.MaxScore = maxScore;
		// GainGold adds to whatever the lobby's jelly has already gathered, so tests read udm.Gold
		// afterwards instead of assuming the passed amount, e.g. 3000 added to a few coins.
		UserDataManager.instance.GainGold(gold);
		Player.Exec("click BottomBar/Lobby/BtnAvatar/BtnGo");
		Assert.True(Player.WaitUntil(() => shop.IsActiveAvatarShop(), 5));
		return shop;
	}

	/// <summary>
	/// Returns what the command itself printed, not what the one-second wait prints.
	/// </summary>
	static string Run(string commandLine)
	{
		string printed = Player.Exec(commandLine);
		Player.Exec("wait 1");
		return printed;
	}

	static string Shown(string path)
	{
		return Player.Exec("dump " + path);
	}

	[Fact]
	public void AvatarShopOpensBrowsesByButtonAndSwipeAndGoesBackByButtonAndEscape()
	{
		var shop = ToAvatarShop();
		Assert.Contains("label=\"Jelly\"", Shown("ClientArea/AvatarShop/AvatarName"));
		Assert.Contains("label=\"Equip\"", Shown("BottomBar/AvatarShop/BtnBuy"));

		Run("click ClientArea/AvatarShop/BtnNext");
		Assert.Contains("label=\"Cherry\"", Shown("ClientArea/AvatarShop/AvatarName"));
		Assert.Contains("label=\"Reach 1,000m\"", Shown("BottomBar/AvatarShop/AchieveCondition"));
		string button = Shown("BottomBar/AvatarShop/BtnBuy");
		Assert.Contains("BtnLock", button);
		Assert.Contains("label=\"3,000\"", button);

		// a finger drawn a fifth of the screen to the left: the next one snaps to the centre
		Run("swipe 0.6 0.5 0.4 0.5");
		Assert.Contains("label=\"Mint\"", Shown("ClientArea/AvatarShop/AvatarName"));
		// The dumped position of the third avatar (Mint, index 2 counting Jelly as 0) begins with
		// an x of 0.0 once the swipe has snapped it to the centre.
		Assert.Contains("(0.0, ", Shown("Root/AvatarShop/Avatar-2"));
		Run("click ClientArea/AvatarShop/BtnPrev");
		Assert.Contains("label=\"Cherry\"", Shown("ClientArea/AvatarShop/AvatarName"));

		Run("click TopBar/AvatarShop/BtnBack");
		var lobby = GameObject.Find("UI Root").GetComponent<LobbyUI>();
		Assert.True(Player.WaitUntil(() => lobby.IsActiveLobby(), 5));
		Assert.False(shop.IsActiveAvatarShop());

		Run("click BottomBar/Lobby/BtnAvatar/BtnGo");
		Assert.True(Player.WaitUntil(() => shop.IsActiveAvatarShop(), 5));
		Run("key Escape");
		Assert.True(Player.WaitUntil(() => lobby.IsActiveLobby(), 5));
		Assert.False(shop.IsActiveAvatarShop());
	}

	[Fact]
	public void BuyingAnAvatarForGoldPaysEquipsAndSavesItAndAnOwnedOneIsEquippedAgain()
	{
		// A max score of 1000 meets Cherry's 1,000m condition and 3000 added gold covers its
		// price, so the buy button shows BtnGet rather than a lock.
		ToAvatarShop(1000, 3000);
		var udm = UserDataManager.instance;
		ulong gold = udm.Gold;
		Run("click ClientArea/AvatarShop/BtnNext");
		Assert.Contains("label=\"3,000\"", Shown("BottomBar/AvatarShop/BtnBuy/BtnGet"));

		Run("click BottomBar/AvatarShop/BtnBuy/BtnGet");
		Assert.Contains("Are you sure buy this one?", Shown("Dialog Root"));
		Run("click Dialog Root/Dialog_confirm(Clone)/BtnOK");

		Assert.Equal(gold - 3000, udm.Gold);
		Assert.Contains("label=\"" + udm.Gold + "\"", Shown("TopBar/Gold/Txt"));
		// 2002 is the id this test pairs with Cherry; going back to Jelly later gives 2001.
		Assert.Equal(2002u, udm.SelectedAvatar);
		Assert.Contains("label=\"Equip\"", Shown("BottomBar/AvatarShop/BtnBuy"));

		Run("click ClientArea/AvatarShop/BtnPrev");
		Assert.Contains("label=\"Possesioned\"", Shown("BottomBar/AvatarShop/BtnBuy"));
		Run("click BottomBar/AvatarShop/BtnBuy/BtnGet");
		Assert.Equal(2001u, udm.SelectedAvatar);
		Assert.Contains("label=\"Equip\"", Shown("BottomBar/AvatarShop/BtnBuy"));

		// the purchase was kept on the device
		Player.Boot(device);
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "LobbyScene", 20));
		Assert.True(UserDataManager.instance.CollectedAvatars.ContainsKey(2002));
		Assert.Equal(gold - 3000, UserDataManager.instance.Gold);
	}

	[Fact]
	public void AnAvatarThatTheGoldDoesNotCoverIsRefusedWithNotEnoughMoney()
	{
		// The distance condition is met but no gold is added, so the button is the pressable lock,
		// and pressing it must leave gold and the collection unchanged.
		ToAvatarShop(1000);
		var udm = UserDataManager.instance;
		ulong gold = udm.Gold;
		Run("click ClientArea/AvatarShop/BtnNext");
		Assert.Contains("label=\"3,000\"", Shown("BottomBar/AvatarShop/BtnBuy/BtnPressableLock"));

		Run("click BottomBar/AvatarShop/BtnBuy/BtnPressableLock");

		Assert.Contains("label=\"Not enough money\"", Shown("Dialog Root"));
		Assert.Equal(gold, udm.Gold);
		Assert.False(udm.CollectedAvatars.ContainsKey(2002));
	}

	[Fact]
	public void AnAvatarUnlockedByItsAchievementIsCollectedFree()
	{
		// A max score of 500 meets Lemon's condition, which makes it free.
		ToAvatarShop(500);
		var udm = UserDataManager.instance;
		ulong gold = udm.Gold;
		// Three Next clicks go Jelly, Cherry, Mint, Lemon.
		for (int i = 0; i < 3; i++)
			Run("click ClientArea/AvatarShop/BtnNext");
		Assert.Contains("label=\"Lemon\"", Shown("ClientArea/AvatarShop/AvatarName"));
		Assert.Contains("label=\"Free\"", Shown("BottomBar/AvatarShop/BtnBuy/BtnGet"));

		Run("click BottomBar/AvatarShop/BtnBuy/BtnGet");

		Assert.True(UserDataManager.instance.CollectedAvatars.ContainsKey(2004));
		Assert.Equal(2004u, udm.SelectedAvatar);
		Assert.Equal(gold, udm.Gold);
	}

	static GoldShopUI ToGoldShop()
	{
		// Default records: no max score and no added gold.
		ToAvatarShop();
		var shop = GameObject.Find("UI Root").GetComponent<GoldShopUI>();
		Run("click BottomBar/AvatarShop/BtnShop/BtnGo");
		Assert.True(Player.WaitUntil(() => shop.IsActiveGoldShop(), 5));
		return shop;
	}

	[Fact]
	public void GoldShopShowsThePackagesAndAPurchaseAnsweredUnpaidGrantsNothing()
	{
		var shop = ToGoldShop();
		Assert.Contains("label=\"10 Diamonds\"", Shown("ClientArea/GoldShop/ItemName"));
		Assert.Contains("label=\"$0.99\"", Shown("BottomBar/GoldShop/BtnBuy"));
		Run("click ClientArea/GoldShop/BtnNext");
		Assert.Contains("label=\"55 Diamonds\"", Shown("ClientArea/GoldShop/ItemName"));
		Assert.Contains("label=\"Bonus 10%\"", Shown("BottomBar/GoldShop/Condition"));
		Assert.Contains("label=\"$4.99\"", Shown("BottomBar/GoldShop/BtnBuy"));

		// With the billing device left unpaid, the purchase logs "not paid" and the shop shows a
		// failure notice.
		Assert.Contains("[billing] purchase of diamond_55 for $4.99: not paid", Run("click BottomBar/GoldShop/BtnBuy/BtnGet"));
		Assert.Contains("label=\"Failed to buy diamonds!\"", Shown("Dialog Root"));
		Assert.Equal(0UL, UserDataManager.instance.Gem);

		// usable again once the notice is closed
		Run("click Dialog Root/Dialog_notice(Clone)/BtnOK");
		// A second purchase attempt being logged shows the buy button works again after the notice
		// closes.
		Assert.Contains("[billing] purchase of diamond_55", Run("click BottomBar/GoldShop/BtnBuy/BtnGet"));
		Run("click Dialog Root/Dialog_notice(Clone)/BtnOK");

		var avatarShop = GameObject.Find("UI Root").GetComponent<AvatarShopUI>();
		Run("click BottomBar/GoldShop/BtnAvatar/BtnGo");
		Assert.True(Player.WaitUntil(() => avatarShop.IsActiveAvatarShop(), 5));
		Assert.False(shop.IsActiveGoldShop());
		Run("click BottomBar/AvatarShop/BtnShop/BtnGo");
		Assert.True(Player.WaitUntil(() => shop.IsActiveGoldShop(), 5));
		Run("click TopBar/GoldShop/BtnBack");
		Assert.True(Player.WaitUntil(() => avatarShop.IsActiveAvatarShop(), 5));
	}

	[Fact]
	public void APaidPurchaseGrowsTheGemsByThePackagesQuantity()
	{
		ToGoldShop();
		Run("click ClientArea/GoldShop/BtnNext");
		// Set after the shop has opened and the 55 package is showing, so the next purchase is
		// answered paid.
		Devices.BillingDevice.PurchasesSucceed = true;

		Run("click BottomBar/GoldShop/BtnBuy/BtnGet");

		Assert.Equal(55UL, UserDataManager.instance.Gem);
		Assert.Contains("label=\"55\"", Shown("TopBar/Gem/Txt"));
	}

	[Fact]
	public void FreeDiamondsOpenTheOfferWallAndNoPointsGrantNothing()
	{
		ToAvatarShop();
		// The offer wall only prints its line here; with no points earned the gems stay at 0 and
		// no notice dialog opens.
		Assert.Contains("Tnk: offer wall", Run("click BottomBar/AvatarShop/BtnFree/BtnGo"));
		Assert.Equal(0UL, UserDataManager.instance.Gem);
		Assert.DoesNotContain("Dialog_notice", Shown("Dialog Root"));
	}
}
