/*
 * Tests that boot the player on a fresh temporary device folder and watch start-up run through to
 * the lobby. The first test checks the progress bar fill, the patched data file on disk, and a
 * second boot on the same folder. The second wraps the patch server's handler so one data file
 * arrives altered, and expects an error dialog instead of the lobby. The last two add a script
 * that throws once in a frame, then check the crash log and how the resulting notice quits the
 * game.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Start-up from the player: IntroScene -> patch -> data files checked and loaded -> sign-in ->
// LobbyScene.
public class StartupTests
{
	static string NewDevice()
	{
		// The "N" format gives 32 hex digits with no dashes, so each test gets its own empty
		// device folder.
		return Path.Combine(Path.GetTempPath(), "jellybubble-test-" + Guid.NewGuid().ToString("N"));
	}

	[Fact]
	public void StartFillsTheProgressBarAndReachesTheLobbyAgainOnASecondStart()
	{
		string device = NewDevice();
		Player.Boot(device);
		var bar = GameObject.Find("UI Root/Progress/Bar").GetComponent<UISprite>();
		Assert.True(Player.WaitUntil(() => bar.fillAmount >= 1f, 10));
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "LobbyScene", 10));
		Assert.True(File.Exists(Path.Combine(device, "patch", "gamedata.pb")));

		// This boot reuses the same folder, which already holds the patched files from the first
		// start.
		Player.Boot(device);
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "LobbyScene", 10));
	}

	[Fact]
	public void ADataFileWhoseMd5DiffersFromTheListStopsTheStart()
	{
		Player.Boot(NewDevice());
		// The original handler is kept so the wrapper can forward every request and change only
		// one file.
		var serve = WWW.Servers[Servers.PatchServer.Host];
		WWW.Servers[Servers.PatchServer.Host] = url =>
		{
			byte[] body = serve(url);
			if (url.EndsWith("/string.en.pb"))
				body[body.Length - 1] ^= 0xff;
			return body;
		};

		Assert.False(Player.WaitUntil(() => Application.loadedLevelName == "LobbyScene", 10));
		Assert.Contains("The data file is corrupted.", Player.Exec("dump UI Root/Dialog Root"));
	}

	// A script whose frame throws, once.
	class Faulty : MonoBehaviour
	{
		bool thrown;

		void Update()
		{
			// The flag limits the fault to a single frame, so only one crash is reported.
			if (thrown)
				return;
			thrown = true;
			throw new InvalidOperationException("a fault in a frame");
		}
	}

	[Fact]
	public void AnExceptionInAScriptsFrameIsReportedWithANoticeWhoseOkQuits()
	{
		LobbyTests.ToLobby(NewDevice());
		new GameObject("Faulty").AddComponent<Faulty>();

		Assert.Contains("[weblog] crash", Player.Exec("wait 0.5"));
		Assert.Contains("An unexpected error has occurred.", Player.Exec("dump Dialog Root"));
		Player.Exec("click Dialog_notice(Clone)/BtnOK");
		Assert.True(Runtime.HasQuit);
	}

	// The game stands still (timeScale 0) under the notice; left open, it quits three real seconds on.
	[Fact]
	public void AnExceptionsNoticeLeftOpenQuitsByItselfThreeSecondsLater()
	{
		LobbyTests.ToLobby(NewDevice());
		new GameObject("Faulty").AddComponent<Faulty>();

		Assert.Contains("[weblog] crash", Player.Exec("wait 0.5"));
		// After 0.5 plus 2 seconds the game has not quit yet; one more second passes the
		// three-second mark.
		Player.Exec("wait 2");
		Assert.False(Runtime.HasQuit);
		Player.Exec("wait 1");
		Assert.True(Runtime.HasQuit);
	}
}
