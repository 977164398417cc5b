/*
 * Starts a run from a fresh device folder, forces a game over by setting the score, marking the
 * hero dead and invoking its private OnJellykingDie by reflection, then drives the result dialog
 * and what follows it. WaitResult treats the continue label's appearance as the end of the
 * count-up, and Revived checks that a continue put the hero back playing with HP and a jetpack.
 * Later tests cover gem and ad continues, share rewards, the chat announcement, the cloud save a
 * new install offers, and the ranking.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// After game over in MainScene: the result dialog (DialogResult), the continue, the ad between
// runs, the share for reward, the chat announcement and the ranking.
public class ResultTests
{
	static Jellyking Hero
	{
		// Looked up anew on each use, so it follows the Jellyking after a scene load or reboot.
		get { return GameObject.Find("Root/Jellyking").GetComponent<Jellyking>(); }
	}

	// A new player presses Play in the lobby.
	static void StartRun()
	{
		Player.Boot(Path.Combine(Path.GetTempPath(), "result-test-" + Guid.NewGuid().ToString("N")));
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "LobbyScene", 20));
		Player.Exec("wait 1");
		Player.Exec("click BtnPlay");
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "MainScene", 5));
		Player.Exec("wait 1");
	}

	// The hero dies at that height as when it falls out of the screen (marked dead first, so
	// that its fall ends no second run): the result comes in.
	static void GameOver(uint score)
	{
		UserDataManager.instance.Score = score;
		UserDataManager.instance.AddStat(UserDataManager.UserStat.JellykingDead);
		// Found by name through reflection, so renaming the method breaks every test that ends a
		// run.
		typeof(Jellyking).GetMethod("OnJellykingDie", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Hero, null);
		// The result dialog must be active as soon as the call returns, with no wait.
		Assert.NotNull(Player.FindActive("Dialog_result(Clone)"));
	}

	// Until the object is shown and has started.
	static void Appear(string path)
	{
		Assert.True(Player.WaitUntil(() => Player.FindActive(path) != null, 10));
		Player.Exec("wait 0.05");
	}

	// Until the count-up has ended and the continue button blinks.
	static void WaitResult()
	{
		Appear("btnContinue/txt");
	}

	// The hero is back in the run with a potion's life and a jetpack (MainScene.OnResurrection).
	static bool Revived
	{
		get
		{
			return Hero.IsPlaying() && UserDataManager.instance.HP > 0
				&& UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnJetpack);
		}
	}

	static string Text(string path)
	{
		return Player.FindActive(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void TheResultBouncesInAndCountsUpScoreTimeAndGoldPayingEachPet()
	{
		StartRun();
		// FetchObject's result is cast to MapItem and typed as a first pet before the hero takes
		// it; that pet pays the 1,000 gold checked below.
		var bubble = (MapItem)GameDataManager.instance.FetchObject(BaseObject.ObjectType.Bubble_Pet1);
		bubble.Type = BaseObject.ObjectType.Bubble_Pet1;
		Hero.AddPet(bubble);
		ulong gold = UserDataManager.instance.Gold;
		GameOver(5000);
		var dialog = Player.FindActive("Dialog_result(Clone)").transform;
		float top = dialog.localPosition.y;

		Assert.True(Player.WaitUntil(() => Player.FindActive("RecordBar/Record") != null, 3));
		Assert.True(dialog.localPosition.y < top);
		Player.Exec("wait 0.1");
		// 0.1 s in, the count-up has not reached the final record yet.
		Assert.NotEqual("5,000m", Text("RecordBar/Record"));
		WaitResult();
		Assert.Equal("5,000m", Text("RecordBar/Record"));
		Assert.Equal(Color.red, Player.FindActive("RecordBar/Record").GetComponent<UILabel>().color);
		Assert.Matches(@"^\d\d:\d\d\.\d\d$", Text("ElapsedTime/Elapsed"));
		Assert.Equal("1,000", Text("GainsGold/amount"));
		Assert.NotNull(Player.FindActive("TrophiesLot/Dialog_Pet1(Clone)"));
		Assert.Equal(gold + 1000, UserDataManager.instance.Gold);
	}

	[Fact]
	public void ATapDuringTheCountUpShowsItsEndAtOnce()
	{
		StartRun();
		GameOver(1900);
		Assert.True(Player.WaitUntil(() => Player.FindActive("RecordBar/Record") != null, 3));
		Assert.NotEqual("1,900m", Text("RecordBar/Record"));

		Player.Exec("click Dialog_result(Clone)/touchArea");
		// The tap ends the count-up synchronously: final record and continue label are shown with
		// no wait.
		Assert.Equal("1,900m", Text("RecordBar/Record"));
		Assert.NotNull(Player.FindActive("btnContinue/txt"));
	}

	[Fact]
	public void ATapAfterTheCountUpClosesItAndANewRunStartsWithTheAdBetweenRunsAndItsReward()
	{
		StartRun();
		GameOver(500);
		WaitResult();
		ulong gold = UserDataManager.instance.Gold;

		// Both outputs are joined so the ad's log line is found whichever command prints it.
		string shown = Player.Exec("click Dialog_result(Clone)/touchArea") + Player.Exec("wait 0.1");
		Assert.Null(Player.FindActive("Dialog_result(Clone)"));
		// The score is back to 0 for the new run, and the ad between runs pays 20,000 gold with a
		// notice.
		Assert.Equal(0u, UserDataManager.instance.Score);
		Assert.Contains("Unity Ads: ad shown", shown);
		Assert.Equal(gold + 20000, UserDataManager.instance.Gold);
		Assert.Contains("20,000Golds", Player.Exec("dump UI Root/Dialog Root"));
	}

	[Fact]
	public void ContinueWithGemsCostsAPriceThatGrowsEachGameOverAndTheHeroComesBack()
	{
		StartRun();
		// With 3 gems the first continue costs 1, leaving 2, and the next game over asks 2.
		UserDataManager.instance.GainGem(3);
		GameOver(500);
		WaitResult();
		Assert.Equal("Continue for 1 diamonds", Text("btnContinue/txt"));

		Player.Exec("click Dialog_result(Clone)/btnContinue");
		Player.Exec("wait 0.05");
		Assert.Null(Player.FindActive("Dialog_result(Clone)"));
		Assert.Equal(2ul, UserDataManager.instance.Gem);
		Assert.True(Revived);

		GameOver(600);
		WaitResult();
		Assert.Equal("Continue for 2 diamonds", Text("btnContinue/txt"));
	}

	[Fact]
	public void AContinueTheGemsDoNotCoverIsRefused()
	{
		StartRun();
		GameOver(500);
		WaitResult();

		// With no gems at all the continue is refused, the result stays open and gems stay at 0.
		Player.Exec("click Dialog_result(Clone)/btnContinue");
		Assert.Contains("You need more diamonds", Player.Exec("dump UI Root/Dialog Root"));
		Assert.NotNull(Player.FindActive("Dialog_result(Clone)"));
		Assert.Equal(0ul, UserDataManager.instance.Gem);
	}

	[Fact]
	public void WithoutAGemPriceTheContinueIsByAnAdAfterWhichTheHeroComesBack()
	{
		StartRun();
		// A gem start price of 0 switches the continue to an ad.
		GameDataManager.GetSetting("pay_gem_start").v_float = 0;
		GameOver(500);
		WaitResult();
		Assert.Equal("Watching ad. to continue", Text("btnContinue/txt"));

		Assert.Contains("Unity Ads: ad shown", Player.Exec("click Dialog_result(Clone)/btnContinue"));
		// Right after the click the hero is not back yet; it is after 0.05 s.
		Assert.False(Revived);
		Player.Exec("wait 0.05");
		Assert.True(Revived);
	}

	[Fact]
	public void SharingANewRecordOnFacebookPaysTheScoreTimesTheMultiplier()
	{
		StartRun();
		GameOver(5000);
		WaitResult();
		Appear("Dialog_share(Clone)");
		ulong gold = UserDataManager.instance.Gold;

		Assert.Contains("Facebook: shared", Player.Exec("click BtnShareFacebook"));
		// With a score of 5,000 the share reward is 50,000 gold, and the result's gold label shows
		// it.
		Assert.Equal(gold + 50000, UserDataManager.instance.Gold);
		Assert.Equal("50,000", Text("GainsGold/amount"));
	}

	[Fact]
	public void SharingANewRecordOnTwitterPostsThePictureAndPaysTheReward()
	{
		StartRun();
		GameOver(5000);
		WaitResult();
		Appear("Dialog_share(Clone)");
		ulong gold = UserDataManager.instance.Gold;

		Assert.Contains("[twitter] posted \"I reached 5000m!\" with the picture", Player.Exec("click BtnShareTwitter"));
		Assert.Equal(gold + 50000, UserDataManager.instance.Gold);
		Assert.Contains("Reward! [ffc81f]50,000Golds[-]", Player.Exec("dump UI Root/Dialog Root"));
	}

	[Fact]
	public void ANewBestAboveTheMarkIsAnnouncedInTheChatWhenTheResultCloses()
	{
		StartRun();
		UserDataManager.instance.user.name = "Bob";
		GameOver(70000);
		WaitResult();
		Appear("Dialog_share(Clone)");
		// The share dialog is closed first; the chat announcement comes only when the result
		// itself is tapped shut.
		Player.Exec("click BottomButtons/BtnClose");

		Player.Exec("click Dialog_result(Clone)/touchArea");
		Assert.True(Player.WaitUntil(() => JellyBubble.JJChatManager.Instance.ChatList.Exists(c => c.Msg.Contains("New High Record! 70,000m by Bob")), 2));
	}

	[Fact]
	public void AGameOverWritesTheSavedGameThatANewInstallOnTheSameAccountOffersAndApplies()
	{
		StartRun();
		// The save lands in PlayGames, then the user id, then userinfo under the device folder,
		// and must not exist before this game over.
		string device = Runtime.DataPath, save = Path.Combine(device, "PlayGames", LoginManager.Instance.UserId, "userinfo");
		Assert.False(File.Exists(save));
		UserDataManager.instance.Gold = 4321;
		GameOver(700);
		Assert.True(Player.WaitUntil(() => File.Exists(save), 2));

		// Moving only PlayGames into a new folder makes a second install with the account's saved
		// game, so the boot offers a choice of data.
		string install = device + "-again";
		Directory.CreateDirectory(install);
		Directory.Move(Path.Combine(device, "PlayGames"), Path.Combine(install, "PlayGames"));
		Player.Boot(install);
		Appear("Dialog_selectData(Clone)/BtnSelectCloud");
		// Choosing the cloud copy and confirming must restore the gold saved at the game over.
		Player.Exec("click BtnSelectCloud");
		Appear("Dialog_confirm(Clone)/BtnOK");
		Player.Exec("click Dialog_confirm(Clone)/BtnOK");
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "LobbyScene", 10));
		Assert.Equal(4321ul, UserDataManager.instance.Gold);
	}

	// Anywhere in stage 1 (stage_length and the rainbow section: 11,280 m).
	[Fact]
	public void AGoodScoreIsRankedUnderTheNicknameAndCommentAskedFor()
	{
		StartRun();
		Player.Exec("wait 8");
		GameOver(8317);
		WaitResult();

		// A good score asks for a nickname, then a comment; the ranking then holds that one score
		// at rank 1.
		Player.Exec("type InputName Bob");
		Player.Exec("click DialogPopupNick(Clone)/BtnOK");
		Appear("DialogRecordComment(Clone)");
		Player.Exec("type InputText Hello");
		Player.Exec("click DialogRecordComment(Clone)/BtnOK");

		var ranking = RankingManager.Instance;
		Assert.True(Player.WaitUntil(() => ranking.MyRank.rank == 1, 2));
		Assert.Equal("Bob", ranking.MyRank.nickName);
		Assert.Equal(8317u, ranking.MyRank.score);
		Assert.Equal("Hello", ranking.MyRank.comment);
	}

	[Fact]
	public void ARankedScoreIsListedAfterARestartAndOnAnotherDevice()
	{
		StartRun();
		bool sent = false;
		// Posts a score directly with an avatar key and comment; sent is set only on success.
		RankingManager.Instance.SetMyScore(new IRankData("Bob", 3000, false, null), "shop.costumenone", "hi", (succ, _) => sent = succ);
		Assert.True(Player.WaitUntil(() => sent, 2));

		Player.Exec("quit");
		// Boot(null) restarts, and the stored rank must come back; a later StartRun on a new
		// folder must still list the name in the top ranks.
		Player.Boot(null);
		Assert.True(Player.WaitUntil(() => RankingManager.Instance.MyRank.rank == 1, 20));
		Assert.Equal(3000u, RankingManager.Instance.MyRank.score);

		StartRun();
		Assert.True(Player.WaitUntil(() => RankingManager.Instance.TopRanks.Exists(r => r.nickName == "Bob"), 2));
	}

	[Fact]
	public void ARankStoredInAnotherMonthIsResetBeforeTheNewScoreCounts()
	{
		StartRun();
		var ranking = RankingManager.Instance;
		bool sent = false;
		ranking.SetMyScore(new IRankData("Bob", 9000, false, null), "shop.costumenone", "old", (succ, _) => sent = succ);
		Assert.True(Player.WaitUntil(() => sent, 2));
		// The local rank and best are set to 9000 and the rank time moved a month back, so the
		// next score arrives in a new month.
		ranking.MyRank.score = 9000;
		UserDataManager.instance.MaxScore = 9000;
		UserDataManager.instance.UpdatedRankTime = DateTime.Now.AddMonths(-1).ToString();

		bool? needComment = null;
		LoginManager.Instance.SetRank(new IRankData("Bob", 3000, false, (need, name, score) => needComment = need));
		Assert.True(Player.WaitUntil(() => needComment != null, 2));
		// A lower score in a new month still asks for a comment, replaces the best with 3000 and
		// moves the rank time into this month.
		Assert.True(needComment);
		Assert.Equal(3000u, UserDataManager.instance.MaxScore);
		Assert.Equal(DateTime.Now.Month, Convert.ToDateTime(UserDataManager.instance.UpdatedRankTime).Month);

		bool refreshed = false;
		ranking.OnRefresh = succ => refreshed = succ;
		ranking.RefreshAll(null);
		Assert.True(Player.WaitUntil(() => refreshed, 2));
		// The refresh after the reset finds no own score and an empty top list.
		Assert.Equal(0u, ranking.MyRank.score);
		Assert.Empty(ranking.TopRanks);
	}

	[Fact]
	public void TheRankingListsThePlayersScoresHighestFirstWithTheAskersRank()
	{
		StartRun();
		var ranking = RankingManager.Instance;
		int answers = 0;
		// RefreshAll names the asking player before each score, so the two scores go in as two
		// players.
		ranking.RefreshAll("player-a");
		ranking.SetMyScore(new IRankData("Ann", 3000, false, null), "shop.costumenone", "hi", (succ, _) => answers++);
		ranking.RefreshAll("player-b");
		ranking.SetMyScore(new IRankData("Bob", 5000, false, null), "shop.costume.cherry", "yo", (succ, _) => answers++);
		Assert.True(Player.WaitUntil(() => answers == 2, 2));

		bool refreshed = false;
		ranking.OnRefresh = succ => refreshed = succ;
		ranking.RefreshAll("player-a");
		Assert.True(Player.WaitUntil(() => refreshed, 2));
		// Highest score first, with the avatar uid mapping back to the costume key sent; asked as
		// player-a, the lower score is rank 2 with its own comment.
		Assert.Equal(new[] { "Bob", "Ann" }, ranking.TopRanks.ConvertAll(r => r.nickName).ToArray());
		Assert.Equal("shop.costume.cherry", GameDataManager.instance.GetStringByUid(ranking.TopRanks[0].avatar.uid));
		Assert.Equal(2, ranking.MyRank.rank);
		Assert.Equal("hi", ranking.MyRank.comment);
	}
}
