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

	// The patch server serves the game's data as edited.
	static void ServeData(Action<MsgGameData> edit)
	{
		string folder = NewDevice() + "-server";
		Directory.CreateDirectory(folder);
		foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "CommonData")))
			File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
		string gamedata = Path.Combine(folder, "gamedata.pb");
		var serializer = new Serializer();
		MsgGameData data;
		using (var stream = File.OpenRead(gamedata))
			data = (MsgGameData)serializer.Deserialize(stream, null, typeof(MsgGameData));
		edit(data);
		using (var stream = File.Create(gamedata))
			serializer.Serialize(stream, data);
		Servers.PatchServer.Register(folder);
	}

	// From the start to the lobby; the run takes the start item the lobby hands on (its pig's).
	static void Play(MapItem startItem, Action<MsgGameData> editData = null)
	{
		Player.Boot(NewDevice());
		if (editData != null)
			ServeData(editData);
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "LobbyScene", 15));
		var lobbyHero = Hero;
		Assert.True(Player.WaitUntil(() => lobbyHero.IsPlaying(), 5));
		UserDataManager.instance.StartItem = startItem;
		Player.Exec("click BottomBar/Lobby/BtnPlay");
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "MainScene", 5));
	}

	// Play; a touch skips the tutorial, the letters fall, the jellyking starts.
	static Jellyking Run(MapItem startItem = null, Action<MsgGameData> editData = null)
	{
		Play(startItem, editData);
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

	// A platform under the jellyking's start, so that it keeps jumping in place.
	static MapBlock Floor(BaseObject.ObjectType type = BaseObject.ObjectType.BlockNormal1)
	{
		return Place<MapBlock>(type, new Vector3(0f, -4.5f, 0f));
	}

	static float Hp(int slot)
	{
		return GameObject.Find("TopBar/Jellyking/PlayInfo/HPBar/HP" + slot + "/Life").GetComponent<UISprite>().fillAmount;
	}

	[Fact]
	public void PlayStartsTheRunAfterTheTutorialAndTheLettersWithTheLobbysStartItem()
	{
		Play(StartItem(BaseObject.ObjectType.NinjaLobby, 30f));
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
		Assert.True(UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnNinja));
		Assert.Null(UserDataManager.instance.StartItem);
		Assert.True(Player.WaitUntil(() => hero.transform.position.y > startY + 3f, 1));
		Assert.True(SoundManager.instance.BGM1.time > 0f);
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
		Assert.True(Player.WaitUntil(() => hero.transform.position.x < -2f, 0.5f));
		Player.Exec("tilt -0.5");
		Assert.True(Player.WaitUntil(() => hero.transform.position.x > 2f, 0.5f));
	}

	[Fact]
	public void AJetpackClimbScrollsTheMapScoresTheHeightAndCrossesTheRainbowIntoStageTwo()
	{
		// Nothing on the way up that would end the flight (a ninja potion or a potion, which the
		// jellyking bounces off) or make it too big for the rainbow section's open columns (giant).
		Run(StartItem(BaseObject.ObjectType.JetPackLobby, 150f), data => {
			foreach (MsgStage stage in data.stages)
				stage.rateNinja = stage.rateGiant = stage.rateFlower = stage.rateOverwhelming = stage.rateJetpack = stage.rateMagnet = stage.ratePet = 0f;
			foreach (MsgSectionLine line in data.sections.SelectMany(section => section.section))
				line.typeInteger = line.typeInteger.Replace('2', '0');
		});
		Transform camera = GameObject.Find("Main Camera").transform;
		Assert.True(Player.WaitUntil(() => Player.Exec("dump ClientArea/RunningLines").Contains("\"5000 m\""), 5));
		Assert.True(Player.WaitUntil(() => camera.position.y > 60f, 5));

		// Sections below are dropped and new ones come above; the score is the height.
		Assert.DoesNotContain(1, Map.AssocFloor2Terrain.Keys);
		Assert.True(Map.AssocFloor2Terrain.Values.Max(t => t.BBox.Top()) > camera.position.y + 5f);
		string score = Player.Exec("dump TopBar/Jellyking/Score");
		Assert.Contains(string.Format("\"{0:#,###} M\"", UserDataManager.instance.Score), score);
		Assert.True(UserDataManager.instance.Score > 6000);

		// At the stage's end the rainbow section: its warning signs, then the next stage, the map
		// and the jellyking brought back down to the start's height.
		Assert.True(Player.WaitUntil(() => Player.FindActive("Root/Map/Semiboss_warning(Clone)") != null, 5));
		Assert.True(Player.WaitUntil(() => UserDataManager.instance.CurrentStage == 2, 10));
		Assert.True(Player.WaitUntil(() => Math.Abs(camera.position.y) < 10f, 3));
		Assert.Contains("sprite=bg_2", Player.Exec("dump Root/Background"));
		Assert.True(Player.WaitUntil(() => UserDataManager.instance.Score > 11000, 5));
	}
}
