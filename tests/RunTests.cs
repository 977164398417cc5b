using System;
using System.IO;
using System.Linq;
using Protocol;
using UnityEngine;
using Xunit;

// A run in MainScene from the player's start: the lobby's Play, the in-game tutorial, the falling
// letters, then the jellyking's own jumps, steered by tilt, until a fall ends it.
public class RunTests
{
	static string NewDevice()
	{
		return Path.Combine(Path.GetTempPath(), "jellybubble-run-" + Guid.NewGuid().ToString("N"));
	}

	static Jellyking Hero
	{
		get { return GameObject.Find("Root/Jellyking").GetComponent<Jellyking>(); }
	}

	static MapManager Map
	{
		get { return GameObject.Find("Root/Map").GetComponent<MapManager>(); }
	}

	// Data with nothing on a jetpack's way up that would end the flight (a ninja potion or a
	// potion, which the jellyking bounces off) or make it too big for the rainbow section's open
	// columns (giant).
	static void ServeClearWay()
	{
		ServeClearWay(data => { });
	}

	// The same, edited further.
	static void ServeClearWay(Action<MsgGameData> edit)
	{
		LobbyTests.ServeData(data => {
			foreach (MsgStage stage in data.stages)
				stage.rateNinja = stage.rateGiant = stage.rateFlower = stage.rateOverwhelming = stage.rateJetpack = stage.rateMagnet = stage.ratePet = 0f;
			foreach (MsgSectionLine line in data.sections.SelectMany(section => section.section))
				line.typeInteger = line.typeInteger.Replace('2', '0');
			edit(data);
		}, strings => { });
	}

	// From the start (and what a test sets up then) to the lobby (and what it sets up there); the
	// run takes the start item the lobby hands on (its pig's).
	static void Play(MapItem startItem, Action setUp = null, Action inLobby = null)
	{
		Player.Boot(NewDevice());
		if (setUp != null)
			setUp();
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "LobbyScene", 15));
		var lobbyHero = Hero;
		Assert.True(Player.WaitUntil(() => lobbyHero.IsPlaying(), 5));
		UserDataManager.instance.StartItem = startItem;
		if (inLobby != null)
			inLobby();
		Player.Exec("click BottomBar/Lobby/BtnPlay");
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "MainScene", 5));
	}

	// Play; a touch skips the tutorial, the letters fall, the jellyking starts.
	static Jellyking Run(MapItem startItem = null, Action setUp = null)
	{
		Play(startItem, setUp);
		Player.Exec("wait 0.1");
		Player.Exec("touch 0.5 0.5");
		var hero = Hero;
		Assert.True(Player.WaitUntil(() => hero.IsPlaying(), 5));
		return hero;
	}

	static MapItem StartItem(BaseObject.ObjectType type, float reward)
	{
		var item = new MapItem();
		item.Type = type;
		item.SetReward(reward);
		return item;
	}

	// An object of the pool put into the map's section at a place, as the map's generator puts
	// them; the section's spatial sets, which the hit test reads, are made again.
	static T Place<T>(BaseObject.ObjectType type, Vector3 at) where T : BaseObject
	{
		MapTerrain terrain = Map.AssocFloor2Terrain.Values.First(t => t.BBox.IsInside(at));
		var bo = (T)GameDataManager.instance.FetchObject(type);
		var local = new Vector3f();
		local.Set(at - terrain.Object.transform.position);
		if (bo is MapBlock block)
			block.Set(type, local, 1f, terrain);
		else if (bo is MapEnemy enemy)
			enemy.Set(type, local, 1f, terrain);
		else
			((MapItem)(object)bo).Set(type, local, 1f, terrain);
		terrain.Regenerate();
		return bo;
	}

	// The sections made so far emptied but for the start blocks: the jellyking meets only what a
	// test puts there.
	static void EmptyMap()
	{
		foreach (MapTerrain terrain in Map.AssocFloor2Terrain.Values)
			foreach (BaseObject child in terrain.Children)
				if (child.Type != BaseObject.ObjectType.BlockStart)
					child.RemoveObject();
	}

	// The screen's bottom at the start.
	static float Bottom
	{
		get { return Map.RectClient.Bottom(); }
	}

	// The least and the most a value reaches over seconds of the run.
	static (float low, float high) Extent(Func<float> value, float seconds)
	{
		float low = float.MaxValue, high = float.MinValue;
		Player.WaitUntil(() => {
			low = Math.Min(low, value());
			high = Math.Max(high, value());
			return false;
		}, seconds);
		return (low, high);
	}

	static float Hp(int slot)
	{
		return GameObject.Find("TopBar/Jellyking/PlayInfo/HPBar/HP" + slot + "/Life").GetComponent<UISprite>().fillAmount;
	}

	[Fact]
	public void PlayStartsTheRunAfterTheTutorialAndTheLettersWithTheLobbysStartItem()
	{
		Play(StartItem(BaseObject.ObjectType.OverwhelmingLobby, 30f));
		Assert.True(Player.WaitUntil(() => Player.Exec("dump UI Root/DialogTutorial").Contains("Left"), 3));
		Player.Exec("touch 0.5 0.5");
		Assert.Contains("Right", Player.Exec("dump UI Root/DialogTutorial"));
		Player.Exec("touch 0.5 0.5");

		// The letters fall into the map, then go; the jellyking jumps by itself.
		Assert.True(Player.WaitUntil(() => Player.Exec("dump Root/Map/GameStart").Contains("t2"), 3));
		Assert.Null(Player.FindActive("UI Root/DialogTutorial"));
		Jellyking hero = Hero;
		float startY = hero.transform.position.y;
		Assert.True(Player.WaitUntil(() => hero.IsPlaying(), 5));
		Assert.Null(Player.FindActive("GameStart"));
		Assert.True(UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnOverwhelming));
		Assert.Null(UserDataManager.instance.StartItem);
		Assert.True(Player.WaitUntil(() => hero.transform.position.y > startY + 3f, 1));
		Assert.True(SoundManager.instance.BGM1.time > 0f);
	}

	[Fact]
	public void FromTheFourthRunOnTheRunStartsByItselfAndTheJellykingBouncesOnTheStartBlocks()
	{
		Play(null, null, () => UserDataManager.instance.ShownTutorialCount = 3);
		Jellyking hero = Hero;
		Assert.True(Player.WaitUntil(() => hero.IsPlaying(), 5));
		Assert.Null(Player.FindActive("UI Root/DialogTutorial"));
		Assert.Null(Player.FindActive("Root/Tutorial"));

		// With no tilt it lands on the start blocks each time (the rest of the map emptied) and
		// jumps on, in the screen.
		EmptyMap();
		var (low, high) = Extent(() => hero.transform.position.y, 5);
		Assert.True(hero.IsPlaying());
		Assert.InRange(low, Bottom, Bottom + 4f);
		Assert.True(high > low + 3f);
	}

	[Fact]
	public void AHeartFromTheLobbyShowsAFourthHpSlotFromTheRunsStart()
	{
		Play(StartItem(BaseObject.ObjectType.LifeLobby, 1f));
		Player.Exec("wait 0.1");
		Assert.Equal(1f, Hp(4));
		Assert.NotNull(Player.FindActive("HPBar/HP4"));
		Player.Exec("touch 0.5 0.5");
		Assert.True(Player.WaitUntil(() => Hero.IsPlaying(), 5));
		Assert.Equal(4f, UserDataManager.instance.HP);
	}

	[Fact]
	public void TiltMovesTheJellykingAcrossAndItComesBackOnTheOtherSide()
	{
		Jellyking hero = Run();
		float x = hero.transform.position.x;
		Player.Exec("tilt 0.5");
		Player.Exec("wait 0.1");
		Assert.True(hero.transform.position.x > x + 0.5f);

		// Past the right edge it comes in from the left, and back the other way.
		Assert.True(Player.WaitUntil(() => hero.transform.position.x < -2f, 1));
		Player.Exec("tilt -0.5");
		Assert.True(Player.WaitUntil(() => hero.transform.position.x > 2f, 1));
	}

	[Fact]
	public void AJetpackClimbScrollsTheMapScoresTheHeightAndCrossesTheRainbowIntoStageTwo()
	{
		Run(StartItem(BaseObject.ObjectType.JetPackLobby, 150f), ServeClearWay);
		Transform camera = GameObject.Find("Main Camera").transform;
		Assert.True(Player.WaitUntil(() => Player.Exec("dump ClientArea/RunningLines").Contains("\"5000 m\""), 5));
		Assert.True(Player.WaitUntil(() => camera.position.y > 60f, 5));

		// Sections below are dropped and new ones come above, past the screen's top; the score is
		// the height.
		Assert.DoesNotContain(1, Map.AssocFloor2Terrain.Keys);
		Assert.True(Map.AssocFloor2Terrain.Values.Max(t => t.BBox.Top()) > Map.RectClient.Top());
		string score = Player.Exec("dump TopBar/Jellyking/Score");
		Assert.Contains(string.Format("\"{0:#,###} M\"", UserDataManager.instance.Score), score);
		Assert.True(UserDataManager.instance.Score > 6000);

		// At the stage's end the rainbow section: its warning signs, then the next stage, the map
		// and the jellyking brought back down to the start's height.
		Assert.True(Player.WaitUntil(() => Player.FindActive("Root/Map/Semiboss_warning(Clone)") != null, 5));
		Assert.True(Player.WaitUntil(() => UserDataManager.instance.CurrentStage == 2, 10));
		Assert.True(Player.WaitUntil(() => Math.Abs(camera.position.y) < 10f, 3));
		// The next stage's background fades in over the last one's, then stands alone.
		Assert.True(Player.WaitUntil(() => Player.FindActive("Root/Background/bg-fadein") == null, 2));
		string background = Player.Exec("dump Root/Background");
		Assert.Contains("sprite=bg_2", background);
		Assert.DoesNotContain("bg_1", background);
		Assert.True(Player.WaitUntil(() => UserDataManager.instance.Score > 11000, 5));
	}

	// Past the data's last stage the sections take the last stage's rates, its bonus section too.
	[Fact]
	public void PastTheLastStageTheMapGoesOnWithTheBonusSectionOfTheLastStagesRates()
	{
		// Data of one stage; a jetpack up past stage two's bonus section (3 to 7 sections in).
		Run(StartItem(BaseObject.ObjectType.JetPackLobby, 250f), () => ServeClearWay(data => data.stages.RemoveRange(1, data.stages.Count - 1)));
		Assert.True(Player.WaitUntil(() => UserDataManager.instance.CurrentStage == 2, 15));

		Assert.True(Player.WaitUntil(() => Map.AssocFloor2Terrain.Values.Any(t => t.Type == BaseObject.ObjectType.TerrainSection_Bonus), 5));
		Assert.True(Player.WaitUntil(() => UserDataManager.instance.Score > 20000, 5));
		Assert.True(Map.AssocFloor2Terrain.Values.Max(t => t.BBox.Top()) > Map.RectClient.Top());
	}

	[Fact]
	public void ANinjaStartThrowsAShurikenAtATouchUntilItsTimeIsUp()
	{
		Jellyking hero = Run(StartItem(BaseObject.ObjectType.NinjaLobby, 0f));
		float start = Time.time;
		EmptyMap();
		Assert.True(UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnNinja));
		Assert.Contains("Touch!", Player.Exec("dump UI Root/Tooltip"));
		Player.Exec("touch 0.5 0.9");
		Assert.NotNull(Player.FindActive("Item_shuriken(Clone)"));

		// Seven seconds from the start, the last two fading.
		Assert.True(Player.WaitUntil(() => UserDataManager.instance.IsStatOn(UserDataManager.UserStat.NinjaFadeout), 6));
		Assert.InRange(Time.time - start, 4.9f, 5.1f);
		Assert.True(Player.WaitUntil(() => !UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnNinja), 3));
		Assert.InRange(Time.time - start, 6.9f, 7.1f);
		Assert.DoesNotContain("Touch!", Player.Exec("dump UI Root/Tooltip"));
	}

	[Fact]
	public void AGhostHurtsThenTheJellykingIsImmuneAWhileAShieldKnocksGhostsOffAPotionHealsGoldCounts()
	{
		Jellyking hero = Run();
		EmptyMap();
		Place<MapEnemy>(BaseObject.ObjectType.EnemyGhost, hero.transform.position).AttackDamage = 1f;
		Assert.True(Player.WaitUntil(() => UserDataManager.instance.HP == 2f, 1));
		Assert.Equal(0f, Hp(3));
		Assert.Equal(1f, Hp(2));
		Assert.True(UserDataManager.instance.IsStatOn(UserDataManager.UserStat.ImmuneDamage));
		Place<MapEnemy>(BaseObject.ObjectType.EnemyGhost, hero.transform.position).AttackDamage = 1f;
		Player.Exec("wait 0.5");
		Assert.Equal(2f, UserDataManager.instance.HP);
		Assert.True(Player.WaitUntil(() => !UserDataManager.instance.IsStatOn(UserDataManager.UserStat.ImmuneDamage), 1.5f));

		Place<MapItem>(BaseObject.ObjectType.Overwhelming, hero.transform.position);
		Assert.True(Player.WaitUntil(() => UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnOverwhelming), 1));
		MapEnemy ghost = Place<MapEnemy>(BaseObject.ObjectType.EnemyGhost, hero.transform.position);
		ghost.AttackDamage = 1f;
		Assert.True(Player.WaitUntil(() => ghost.IsObjectStatOn(BaseObject.ObjectStat.Removed), 1));
		Assert.Equal(2f, UserDataManager.instance.HP);

		// Both send the jellyking up a long jump: last.
		Place<MapItem>(BaseObject.ObjectType.PotionSmall, hero.transform.position).SetReward(1f);
		Assert.True(Player.WaitUntil(() => UserDataManager.instance.HP == 3f, 1));
		ulong gold = UserDataManager.instance.Gold;
		Place<MapItem>(BaseObject.ObjectType.Gold, hero.transform.position).SetReward(7u);
		Assert.True(Player.WaitUntil(() => UserDataManager.instance.Gold == gold + 7, 1));
		Assert.Contains(string.Format("label=\"{0:#,###}\"", gold + 7), Player.Exec("dump TopBar/Jellyking/Gold/Txt"));
		Assert.True(Player.WaitUntil(() => Hp(3) == 1f, 1));
	}

	[Fact]
	public void AGhostWalksItsPlatformFromEndToEnd()
	{
		// Data where each block that may carry an enemy carries a ghost.
		Run(null, () => LobbyTests.ServeData(data => {
			foreach (MsgStage stage in data.stages)
			{
				stage.rateGhost = 1f;
				stage.rateSpike = 0f;
			}
		}, strings => { }));
		// The highest, out of the jellyking's way.
		MapEnemy ghost = null;
		foreach (MapTerrain terrain in Map.AssocFloor2Terrain.Values)
			foreach (BaseObject block in terrain.Children)
				foreach (BaseObject child in block.Children)
					if (child.Type == BaseObject.ObjectType.EnemyGhost && (ghost == null || child.Object.transform.position.y > ghost.Object.transform.position.y))
						ghost = (MapEnemy)child;

		Transform at = ghost.Object.transform;
		var (left, right) = Extent(() => at.localPosition.x, 1.5f);
		float room = JellyBubble.Util.GetObjectBound(at.parent.gameObject).size.x - JellyBubble.Util.GetObjectBound(ghost.Object).size.x;
		Assert.True(room > 0f);
		Assert.InRange(right - left, room - 0.05f, room + 0.05f);
	}

	[Fact]
	public void PlatformsHoldTheJellykingOnlyFromAboveAndAFragileOneFallsAndComesBack()
	{
		Jellyking hero = Run();
		EmptyMap();
		// Going up from the start blocks it passes through the platform (4.5 above the screen's
		// bottom); coming down it lands there and jumps on.
		var at = new Vector3(0f, Bottom + 4.5f, 0f);
		MapBlock block = Place<MapBlock>(BaseObject.ObjectType.BlockNormal1, at);
		float top = JellyBubble.Util.GetObjectBound(block.Object).max.y;
		Assert.True(Player.WaitUntil(() => hero.transform.position.y > top + 1f, 2));
		Assert.True(Player.WaitUntil(() => hero.transform.position.y < top + 1f, 2));
		Assert.InRange(Extent(() => hero.transform.position.y, 2).low, top, top + 0.7f);

		block.RemoveBlock(false);
		MapBlock fragile = Place<MapBlock>(BaseObject.ObjectType.BlockFragile1, at);
		Assert.True(Player.WaitUntil(() => !fragile.Object.activeSelf, 3));
		Assert.True(Player.WaitUntil(() => hero.transform.position.y < top - 1f, 2));
		Assert.True(Player.WaitUntil(() => fragile.Object.activeSelf, 11));
	}

	[Fact]
	public void PauseStopsTheRunItsDialogResumesItOrGoesBackToTheLobby()
	{
		Jellyking hero = Run();
		Player.Exec("click TopBar/BtnPause");
		Assert.Contains("Paused", Player.Exec("dump Dialog Root"));
		Vector3 at = hero.transform.position;
		Player.Exec("wait 1");
		Assert.Equal(at, hero.transform.position);
		Player.Exec("click Dialog_confirm(Clone)/BtnOK");
		Player.Exec("wait 0.1");
		Assert.NotEqual(at, hero.transform.position);

		Player.Exec("key Escape");
		Player.Exec("wait 0.5");
		Player.Exec("click Dialog_confirm(Clone)/BtnCancel");
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "LobbyScene", 2));
	}

	[Fact]
	public void AFallEndsTheRunSavesTheRecordAndOpensTheResultDialogWhichKeepsTheRunsValues()
	{
		// Up 30 m by jetpack, then nothing to land on.
		Jellyking hero = Run(StartItem(BaseObject.ObjectType.JetPackLobby, 30f), ServeClearWay);
		Assert.True(Player.WaitUntil(() => !UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnJetpack), 5));
		EmptyMap();
		Assert.True(Player.WaitUntil(() => Player.FindActive("Dialog Root/Dialog_result(Clone)") != null, 5));
		Assert.True(Player.WaitUntil(() => UserDataManager.instance.IsStatOn(UserDataManager.UserStat.GameOver), 3));
		Assert.False(hero.IsPlaying());
		Assert.Contains("fill=0", Player.Exec("dump HPBar/HP1"));
		uint score = UserDataManager.instance.Score;
		Assert.True(score >= 3000);
		Assert.Equal(score, UserDataManager.instance.MaxScore);
		// The result counts up, then asks a nickname for the good score's rank: the run's values
		// stay for it (no lobby is made in MainScene).
		Assert.True(Player.WaitUntil(() => Player.FindActive("DialogPopupNick(Clone)") != null, 10));
		Player.Exec("wait 0.5");
		Assert.Equal(score, UserDataManager.instance.Score);
		// Saved: the user read back from the device has the run's score.
		UserDataManager.instance.Init();
		Assert.Equal(score, UserDataManager.instance.user.score);
	}

	[Fact]
	public void AUserWhoMutedTheSoundHearsNeitherMusicNorEffects()
	{
		Player.Boot(NewDevice());
		Assert.True(Player.WaitUntil(() => UserDataManager.instance.user != null, 15));
		UserDataManager.instance.user.is_muteBgm = true;
		UserDataManager.instance.user.is_muteSound = true;
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "LobbyScene", 15));
		var lobbyHero = Hero;
		Assert.True(Player.WaitUntil(() => lobbyHero.IsPlaying(), 5));
		UserDataManager.instance.StartItem = StartItem(BaseObject.ObjectType.JetPackLobby, 20f);
		Player.Exec("click BottomBar/Lobby/BtnPlay");
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "MainScene", 5));
		Player.Exec("wait 0.1");
		Player.Exec("touch 0.5 0.5");
		Assert.True(Player.WaitUntil(() => UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnJetpack), 5));
		Assert.DoesNotContain(Runtime.Objects, go => go.GetComponent<AudioSource>() != null && go.GetComponent<AudioSource>().time > 0f);
	}

	[Fact]
	public void TheLotteryPopsABubbleWhichTheJellykingTakesForItsLetter()
	{
		// The scene's map settings: a bubble as soon as the run starts; a jetpack takes the
		// jellyking up to the section it is in, with nothing on its way that ends the flight.
		Play(StartItem(BaseObject.ObjectType.JetPackLobby, 30f), ServeClearWay);
		Constants.MapConfig config = GameObject.Find("MainGameObject").GetComponent<Constants>().mapConfig;
		config._minIdleBubbleTime = config._maxIdleBubbleTime = 0.1f;
		config._ratePopBubble = 1f;
		Player.Exec("wait 0.1");
		Player.Exec("touch 0.5 0.5");
		Jellyking hero = Hero;
		MapItem bubble = null;
		MapTerrain section = null;
		Assert.True(Player.WaitUntil(() => {
			foreach (MapTerrain terrain in Map.AssocFloor2Terrain.Values)
				foreach (BaseObject bo in terrain.Children)
					if (bo.Type >= BaseObject.ObjectType.Bubble_J && bo.Type <= BaseObject.ObjectType.Bubble_Y)
					{
						bubble = (MapItem)bo;
						section = terrain;
					}
			return bubble != null;
		}, 5));
		Assert.True(bubble.Object.activeInHierarchy);

		// Met on the way, it is taken: its letter lights on the top bar.
		Assert.True(Player.WaitUntil(() => section.BBox.IsInside(hero.transform.position), 3));
		iTween.Stop(bubble.Object);
		bubble.Object.transform.position = hero.transform.position;
		int index = bubble.Type - BaseObject.ObjectType.Bubble_J;
		Assert.True(Player.WaitUntil(() => UserDataManager.instance.IsStatOn((UserDataManager.UserStat)((int)UserDataManager.UserStat.BubbleJ << index)), 1));
		Assert.True(Player.WaitUntil(() => Player.FindActive("TopBar/Jellyking/Bubbles/" + new[] { "J", "E", "L-L", "L-R", "Y" }[index]) != null, 2));
	}
}
