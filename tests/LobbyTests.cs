/*
 * Boots the game through Player into LobbyScene and checks what the lobby shows and does, from
 * saved gold and record to pig hits, fever, pushes, date events, autosave and the ranking dialog.
 * Each test starts from a fresh temporary device folder, and rebooting the same folder with
 * ToLobby reads back what was saved. ServeData serves edited copies of the data files through the
 * patch server.
 */
using System;
using System.IO;
using System.Linq;
using Protocol;
using UnityEngine;
using Xunit;

// The lobby's jobs, each from the player's start (IntroScene, then LobbyScene).
public class LobbyTests
{
	/// <summary>
	/// GUID format "N" gives 32 hex digits without hyphens, so every call returns a new, unused
	/// path; the folder itself is not created here.
	/// </summary>
	static string NewDevice()
	{
		return Path.Combine(Path.GetTempPath(), "jellybubble-lobby-" + Guid.NewGuid().ToString("N"));
	}

	/// <summary>
	/// Waits up to 15 s for LobbyScene, then up to 5 s for LobbyUI to report the lobby active; a
	/// second call with the same device reboots it, which is how tests reload saved data.
	/// </summary>
	internal static void ToLobby(string device)
	{
		Player.Boot(device);
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "LobbyScene", 15));
		var hud = GameObject.Find("UI Root").GetComponent<LobbyUI>();
		Assert.True(Player.WaitUntil(() => hud.IsActiveLobby(), 5));
	}

	// The patch server serves the game's data files as edited.
	internal static void ServeData(Action<MsgGameData> editData, Action<MsgGameString> editStrings)
	{
		string folder = NewDevice() + "-server";
		Directory.CreateDirectory(folder);
		// GetFiles is not recursive, so only the top-level files are copied; the edits then change
		// the copies and never the files under the build output.
		foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "CommonData")))
			File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
		// editData runs before editStrings, which the date-event test relies on: its strings
		// lambda reads the uid its data lambda computed.
		Edit(Path.Combine(folder, "gamedata.pb"), editData);
		Edit(Path.Combine(folder, "string.en.pb"), editStrings);
		Servers.PatchServer.Register(folder);
	}

	static void Edit<T>(string file, Action<T> edit)
	{
		var serializer = new Serializer();
		T msg;
		// The read stream is closed before File.Create truncates the same file; opening the write
		// over a still-open read would fail.
		using (var stream = File.OpenRead(file))
			msg = (T)serializer.Deserialize(stream, null, typeof(T));
		edit(msg);
		using (var stream = File.Create(file))
			serializer.Serialize(stream, msg);
	}

	static string Label(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	/// <summary>
	/// The bar's fill fraction; tests compare two readings for a drop, and exactly 0 marks the
	/// pig's last HP as gone.
	/// </summary>
	static float PigHp()
	{
		return GameObject.Find("UI Root/ClientArea/Lobby/PigHp/Bar").GetComponent<UISprite>().fillAmount;
	}

	[Fact]
	public void LobbyShowsGoldGemsAndRecordPlaysItsMusicAndTheJellykingJumps()
	{
		string device = NewDevice();
		ToLobby(device);
		UserDataManager.instance.Gold = 12345;
		UserDataManager.instance.Gem = 67;
		UserDataManager.instance.MaxScore = 890;
		UserDataManager.instance.SaveUser();

		ToLobby(device);
		// Gold takes a thousands separator (12345 shows as "12,345") and the record an "m" suffix.
		Assert.Equal("12,345", Label("UI Root/TopBar/Gold/Txt"));
		Assert.Equal("67", Label("UI Root/TopBar/Gem/Txt"));
		Assert.Equal("890m", Label("UI Root/TopBar/Lobby/Record/Txt"));
		Assert.Contains("playing=BGM2", Player.Exec("dump SoundManager/BGM2"));

		var jellyking = GameObject.Find("Root/Jellyking").transform;
		float low = float.MaxValue, high = float.MinValue;
		// The predicate always returns false, so WaitUntil samples the height for the full 3 s and
		// its result is ignored; the jump must span more than 0.5 units.
		Player.WaitUntil(() => {
			low = Mathf.Min(low, jellyking.position.y);
			high = Mathf.Max(high, jellyking.position.y);
			return false;
		}, 3);
		Assert.True(high - low > 0.5f);
	}

	// The jellyking jumps from the ground to the pig by itself, also back from the avatar shop.
	[Fact]
	public void TheJellykingsOwnJumpsHitThePigAfterAVisitToTheShop()
	{
		ToLobby(NewDevice());
		// The shop opens while the jellyking falls, well below its peak.
		Transform jellyking = GameObject.Find("Root/Jellyking").transform;
		float y = jellyking.position.y;
		// Each poll compares with the previous height before storing the new one, so falling means
		// lower than at the last poll and also below -3.
		Assert.True(Player.WaitUntil(() => {
			bool falling = jellyking.position.y < y && jellyking.position.y < -3f;
			y = jellyking.position.y;
			return falling;
		}, 10));
		Player.Exec("click BottomBar/Lobby/BtnAvatar/BtnGo");
		Player.Exec("wait 2");
		Player.Exec("click TopBar/AvatarShop/BtnBack");
		Player.Exec("wait 2");
		float hp = PigHp();

		Player.Exec("wait 2");

		Assert.True(PigHp() < hp);
		Assert.True(GameObject.Find("Root/Jellyking").transform.position.y < GameObject.Find("Root/Lobby/FlyingPig").transform.position.y);
	}

	[Fact]
	public void TappingThePigDropsCoinsThatBecomeGold()
	{
		ToLobby(NewDevice());
		float hp = PigHp();
		ulong gold = UserDataManager.instance.Gold;

		Player.Exec("touch 0.5 0.9");
		Assert.True(PigHp() < hp);
		Player.Exec("wait 7");

		// The tap's few coins (and the jellyking's own hits'), a gold each.
		Assert.InRange(UserDataManager.instance.Gold - gold, 1ul, 50ul);
		Assert.Equal(string.Format("{0:#,0}", UserDataManager.instance.Gold), Label("UI Root/TopBar/Gold/Txt"));
	}

	[Fact]
	public void ThePigsLastHpStartsTheFeverWhoseLobbyItemPlayTakesIntoTheRun()
	{
		ToLobby(NewDevice());
		Assert.True(Player.WaitUntil(() => {
			Player.Exec("touch 0.5 0.9");
			return PigHp() == 0f;
		}, 10));
		float fever = Time.time;

		Assert.True(Player.WaitUntil(() => UserDataManager.instance.StartItem != null, 20));
		MapItem item = UserDataManager.instance.StartItem;
		Assert.Contains(item.Object.name, Player.Exec("dump BottomBar/Lobby/PosItem"));
		// Every coin of the fever (5 s of them) goes after its 6 s: the lobby keeps only the few
		// that the jellyking's own hits dropped since (about a hit a second, 1 to 4 coins each).
		Player.WaitUntil(() => Time.time > fever + 12f, 5);
		Assert.InRange(Runtime.Objects.Count(go => go.activeInHierarchy && go.name == "Item_gold_small(Clone)"), 0, 24);

		// The run's jellyking takes it when the run starts (Jellyking.SetPlaying).
		Player.Exec("click BottomBar/Lobby/BtnPlay");
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "MainScene", 5));
		Assert.Same(item, UserDataManager.instance.StartItem);
	}

	[Fact]
	public void TheBackKeyOffersToExitTheGame()
	{
		ToLobby(NewDevice());
		Player.Exec("key Escape");
		Assert.Contains("Are you sure to exit the game?", Player.Exec("dump Dialog Root"));
		Player.Exec("wait 0.5");

		Player.Exec("click Dialog Root/Dialog_confirm(Clone)/BtnCancel");
		Player.Exec("wait 0.5");
		// Cancel closes the dialog without quitting; OK, after a second Escape, must quit at once,
		// with no wait before the check.
		Assert.False(UserDataManager.instance.IsShowDialog());
		Assert.False(Runtime.HasQuit);

		Player.Exec("key Escape");
		Player.Exec("wait 0.5");
		Player.Exec("click Dialog Root/Dialog_confirm(Clone)/BtnOK");
		Assert.True(Runtime.HasQuit);
	}

	// Sent to the background, the game schedules its local pushes again; back, it reschedules them.
	[Fact]
	public void PauseAndResumeScheduleThePushesAndComingBackByOneGivesTheWelcomeBackItem()
	{
		ToLobby(NewDevice());
		string paused = Player.Exec("pause");
		Assert.Contains("[push] removed all scheduled notifications", paused);
		Assert.Contains("[push] scheduled 8001", paused);
		// The reward push fired a minute ago, and the player comes back by it.
		UserDataManager.instance.LocalPushFireDates[0] = DateTime.Now.AddMinutes(-1).ToString();
		Assert.Contains("[push] scheduled 8001", Player.Exec("resume"));

		Assert.True(Player.WaitUntil(() => Player.Exec("dump Dialog Root").Contains("welcome back!"), 3));
		Player.Exec("wait 0.5");
		Player.Exec("click Dialog Root/Dialog_notice(Clone)/BtnOK");
		Assert.NotNull(UserDataManager.instance.StartItem);
		Assert.Empty(UserDataManager.instance.Inventory);
	}

	[Fact]
	public void TheLocalPushIsScheduledAtStartAndAgainOnQuit()
	{
		ToLobby(NewDevice());
		var push = GameDataManager.instance.LocalPushs[0];
		// The expected value is the fire day's date as yyyyMMdd followed by fireTime padded to six
		// digits, so a fireTime of 90000 adds "090000"; the second entry is the message.
		string[] expected = { DateTime.Now.AddDays(push.fireDay).ToString("yyyyMMdd") + push.fireTime.ToString("D6"), push.message };
		Assert.Equal(expected, Devices.PushDevice.LocalPushes[push.uid.ToString()]);

		// Clearing the device's record first means the equal value after quit can only come from
		// scheduling on quit.
		Devices.PushDevice.LocalPushes.Clear();
		Player.Exec("quit");
		Assert.Equal(expected, Devices.PushDevice.LocalPushes[push.uid.ToString()]);
	}

	[Fact]
	public void TodaysDateEventsDressThePigShowTheNoticeAndCloseAnOldAvatar()
	{
		Player.Boot(NewDevice());
		string yesterday = DateTime.Now.AddDays(-1).ToString(), tomorrow = DateTime.Now.AddDays(1).ToString();
		uint uid = 0;
		ServeData(data => {
			// uid starts at the highest existing uid, so the five keys get max+1 to max+5; with a
			// max of 100 they are 101 to 105, and uid ends at 105, the notice text's key.
			uid = data.uids.Max(u => u.uid);
			foreach (string key in new[] { "start_date_newyears_event", "end_date_newyears_event", "start_date_event_notice", "end_date_event_notice", "str.msg.event.notice" })
				data.uids.Add(new MsgUid { uid = ++uid, str_uid = key });
			// uid-4 to uid-1 are the two event windows' start and end keys in loop order: each
			// opens yesterday and closes tomorrow, so both are open now.
			data.settings.Add(new MsgSetting { uid = uid - 4, type = MsgSetting.DataType.String, v_string = yesterday });
			data.settings.Add(new MsgSetting { uid = uid - 3, type = MsgSetting.DataType.String, v_string = tomorrow });
			data.settings.Add(new MsgSetting { uid = uid - 2, type = MsgSetting.DataType.String, v_string = yesterday });
			data.settings.Add(new MsgSetting { uid = uid - 1, type = MsgSetting.DataType.String, v_string = tomorrow });
			data.shopCostume[1].dateOpen = DateTime.Now.AddDays(-9).ToString();
			data.shopCostume[1].dateClose = yesterday;
		}, strings => strings.strings.Add(new MsgLocalizedString { uid = uid, text = "Jelly festival!" }));
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "LobbyScene", 15));
		Player.Exec("wait 1");

		Assert.Contains("Jelly festival!", Player.Exec("dump ClientArea/Lobby/EventNotice"));
		Assert.Contains("sprite=lucky", Player.Exec("dump Root/Lobby/FlyingPig"));
		Assert.True(GameDataManager.instance.Costumes[1].noad);
	}

	[Fact]
	public void TheLobbyShowsTheBannerAndSavesEveryMinute()
	{
		string device = NewDevice();
		var printed = new StringWriter();
		var console = Console.Out;
		Console.SetOut(printed);
		try {
			ToLobby(device);
		} finally {
			Console.SetOut(console);
		}
		Assert.Contains("AdMob: banner banner-lobby loaded", printed.ToString());

		UserDataManager.instance.Gold += 4321;
		Application.targetFrameRate = 10;	// a slow phone: the same minute in fewer frames
		Player.Exec("wait 61");
		ToLobby(device);
		// The reboot reads only what was saved; the check is at least 4321 because lobby coins can
		// add gold during the minute.
		Assert.True(UserDataManager.instance.Gold >= 4321);
	}

	[Fact]
	public void TheRecordOpensTheMonthlyRankingWithTheTopRanksAndTheOwnRow()
	{
		Player.Boot(NewDevice());
		Assert.True(Player.WaitUntil(() => LoginManager.Instance.UserId.Length > 0, 15));
		// The ranking server's fake handler, called directly with score requests to seed three
		// players.
		var ranking = WWW.Servers[Servers.RankingServer.Host];
		ranking("http://api.ranking.example/ranking/score?user_id=a1&nick=Alice&score=900&comment=hi&avatar=");
		ranking("http://api.ranking.example/ranking/score?user_id=b2&nick=Bob&score=700&comment=yo&avatar=");
		ranking("http://api.ranking.example/ranking/score?user_id=" + LoginManager.Instance.UserId + "&nick=Me&score=800&comment=go&avatar=");
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "LobbyScene", 15));
		// The own score of 800 lies between the other two, 900 and 700, so the record shows rank
		// 2.
		Assert.True(Player.WaitUntil(() => Label("UI Root/TopBar/Lobby/Record/Rank") == "2", 5));

		Player.Exec("click TopBar/Lobby/Record");
		Player.Exec("wait 0.5");
		string dialog = Player.Exec("dump Dialog Root");
		Assert.Contains("Alice  900m  hi", dialog);
		Assert.Contains("Bob  700m  yo", dialog);
		Assert.Contains("Me  800m  go", Player.Exec("dump DialogRanking(Clone)/MyRank"));
	}
}
