/*
 * Boots to the lobby, opens the quiz main screen and plays rounds while a fake time server reports
 * the test's static now, which a test may move mid-run, and a wrapped chat handler records each
 * chat event before passing it on. Answer looks up the shown question in GameDataManager's quiz
 * list to get the right answer, and AnswerRightFrom repeats that up to the tenth question and
 * waits for the round's end. QuizCompleteStat acts as a bit per round here: 1 is round 1, 4 round
 * 3, 7 all three.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// The quiz from the player's start: lobby -> quiz main (three rounds, one open by the clock) ->
// a round -> the result. The time server answers the test's clock; a round's window is today's.
public class QuizTests
{
	/// <summary>
	/// Read by the time server at each request, so assigning it later moves the server's clock
	/// without a reboot.
	/// </summary>
	static DateTime now;
	static readonly List<string> chats = new List<string>();

	static string Round(int n)
	{
		return "ClientArea/QuizMain/Round/BtnRound-" + n;
	}

	static GameObject Find(string path)
	{
		// Transform.Find also finds inactive children, which lets tests check activeSelf on hidden
		// objects; paths are relative to UI Root.
		return GameObject.Find("UI Root").transform.Find(path).gameObject;
	}

	static string Label(string path)
	{
		return Find(path).GetComponent<UILabel>().text;
	}

	static string Sprite(string path)
	{
		return Find(path).GetComponent<UISprite>().spriteName;
	}

	// Boots to the lobby with the clock at that many hours into today and opens the quiz main screen.
	static void ToQuizMain(double hours)
	{
		Player.Boot(Path.Combine(Path.GetTempPath(), "jellybubble-quiz-" + Guid.NewGuid().ToString("N")));
		// Hours after today's midnight, e.g. 10 gives 10:00, inside round 2's window.
		now = DateTime.Today.AddHours(hours);
		WWW.Servers[Servers.TimeServer.Host] = url =>
			Encoding.UTF8.GetBytes("{\"now\": \"" + now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "\"}");
		// The handler in place is captured before it is replaced and every event is forwarded to
		// it, so the chat still works; only "chat" events are recorded.
		var chat = SocketIO.SocketIOComponent.Servers[Servers.ChatServer.Host];
		chats.Clear();
		SocketIO.SocketIOComponent.Servers[Servers.ChatServer.Host] = (socket, e) =>
		{
			if (e.name == "chat")
				chats.Add(e.data.ToString());
			chat(socket, e);
		};
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "LobbyScene", 15));
		Player.Exec("wait 1");
		Player.Exec("click BottomBar/Lobby/BtnQuiz/BtnGo");
		Assert.True(Player.WaitUntil(() => !Find("TopBar/Gold").activeSelf && !UserDataManager.instance.IsShowDialog(), 5));
		Player.Exec("wait 1");
	}

	// Starts round n (the open one: 1 before 08:00, 2 before 16:00, then 3) and waits for its first question.
	static void StartRound(int n)
	{
		Player.Exec("click " + Round(n) + "/btn");
		Assert.True(Player.WaitUntil(() => Find("TopBar/QuizGame/ProgressBar").activeSelf && Label("TopBar/QuizGame/ProgressBar/txt") == "1/10", 5));
	}

	// The question typed out in full, and its answer.
	static string Answer()
	{
		Protocol.MsgQuizData quiz = null;
		// quiz is reassigned on every poll; Find returns null while the label holds no listed
		// question, such as "Correct! :)", so this waits for the next one.
		Assert.True(Player.WaitUntil(() => (quiz = GameDataManager.instance.QuizList.Find(q => q.question == Label("ClientArea/QuizGame/Question/question"))) != null, 5));
		return quiz.answer;
	}

	// Answers right from the first-th question on and waits for the result.
	static void AnswerRightFrom(int first)
	{
		// Each iteration waits for the counter to reach i+1 before typing again; the tenth has no
		// next counter, so its lambda passes at once and the round's end is awaited instead.
		for (int i = first; i <= 10; i++)
		{
			Type(Answer());
			Assert.True(Player.WaitUntil(() => i == 10 || Label("TopBar/QuizGame/ProgressBar/txt") == (i + 1) + "/10", 2));
		}
		Assert.True(Player.WaitUntil(() => GameObject.Find("UI Root").GetComponent<QuizGameUI>().IsEndRound(), 10));
	}

	static void Type(string text)
	{
		Player.Exec("type ClientArea/QuizGame/Answer " + text);
	}

	static string Dialog()
	{
		return Player.Exec("dump UI Root/Dialog Root");
	}

	[Fact]
	public void QuizMainShowsThreeRoundsWithOnlyTheOpenOnePlayableAndGoesBack()
	{
		ToQuizMain(10);
		// Marks round 1 complete, then leaves and re-enters so the main screen redraws with its
		// bell on.
		UserDataManager.instance.QuizCompleteStat = 1;
		Player.Exec("key Escape");
		Assert.True(Player.WaitUntil(() => Find("TopBar/Gold").activeSelf, 5));
		Player.Exec("wait 1");
		Player.Exec("click BottomBar/Lobby/BtnQuiz/BtnGo");
		Assert.True(Player.WaitUntil(() => !Find("TopBar/Gold").activeSelf, 5));

		Assert.Equal(new[] { "General", "Animals", "Numbers" }, new[] { Label(Round(1) + "/category/name"), Label(Round(2) + "/category/name"), Label(Round(3) + "/category/name") });
		Assert.Equal("08:00~15:59:59", Label(Round(2) + "/time/txt"));
		// At 10:00 round 1 shows as complete, round 2 as open and round 3 as locked.
		Assert.Equal(new[] { "icon_btn_bell_on", "icon_btn_play", "icon_btn_lock" }, new[] { Sprite(Round(1) + "/iconStat"), Sprite(Round(2) + "/iconStat"), Sprite(Round(3) + "/iconStat") });
		Assert.Equal("icon_btn_bell_on", Sprite("ClientArea/QuizMain/Round/BtnRewardAllRound/Bells/Bell-1"));
		Player.Exec("click " + Round(3) + "/btn");
		Player.Exec("wait 1");
		Assert.NotEqual("1/10", Label("TopBar/QuizGame/ProgressBar/txt"));

		Player.Exec("click TopBar/QuizMain/BtnBack");
		Assert.True(Player.WaitUntil(() => Find("TopBar/Gold").activeSelf, 5));
	}

	[Fact]
	public void ARoundCountsARightAnswerRightAndAWrongOneWrongShowsTheSignAndMovesOn()
	{
		ToQuizMain(10);
		StartRound(2);
		ulong gold = UserDataManager.instance.Gold;

		// Spaces are trimmed out of the input: still right.
		string answer = Answer();
		// An answer "abc" is typed as " a bc ": padded and split by a space, which must still
		// count as right.
		Type(" " + answer.Substring(0, 1) + " " + answer.Substring(1) + " ");
		Assert.True(Find("ClientArea/QuizGame/CorrectSign/sign").activeSelf);
		Assert.Equal("Correct! :)", Label("ClientArea/QuizGame/Question/question"));
		Assert.True(Player.WaitUntil(() => Label("TopBar/QuizGame/ProgressBar/txt") == "2/10", 2));
		Assert.False(Find("ClientArea/QuizGame/CorrectSign/sign").activeSelf);

		// An extra letter makes the answer wrong.
		Type(Answer() + "s");
		Assert.True(Find("ClientArea/QuizGame/IncorrectSign/sign").activeSelf);
		Assert.True(Player.WaitUntil(() => Label("TopBar/QuizGame/ProgressBar/txt") == "3/10", 2));

		AnswerRightFrom(3);
		// Nine right of ten: the second star stays empty, each right answer pays 1000, and the
		// fail stamp shows with no round marked complete.
		Assert.Equal("star_full", Sprite("BottomBar/QuizGame/Result/ResultStars/Star1"));
		Assert.Equal("star_empty", Sprite("BottomBar/QuizGame/Result/ResultStars/Star2"));
		Assert.Equal("star_full", Sprite("BottomBar/QuizGame/Result/ResultStars/Star10"));
		Assert.Equal(gold + 9 * 1000, UserDataManager.instance.Gold);
		Assert.True(GameObject.Find("Root/QuizScene/QuizGame/QuizResult/BigBell/ResultStamp/Fail").activeSelf);
		Assert.Equal(0u, UserDataManager.instance.QuizCompleteStat);
	}

	[Fact]
	public void AWonRoundPaysEachAnswerAndTheRoundMarksItCompleteAndTellsTheChat()
	{
		// 17:00 falls in round 3's window, from 16:00 on.
		ToQuizMain(17);
		UserDataManager.instance.user.name = "Jelly";
		StartRound(3);
		ulong gold = UserDataManager.instance.Gold;
		AnswerRightFrom(1);

		Assert.Equal("star_full", Sprite("BottomBar/QuizGame/Result/ResultStars/Star10"));
		// Ten right answers at 1000 each plus 50000 for the won round; round 3's bit makes the
		// stat 4.
		Assert.Equal(gold + 10 * 1000 + 50000, UserDataManager.instance.Gold);
		Assert.Equal(4u, UserDataManager.instance.QuizCompleteStat);
		Assert.Contains(chats, c => c.Contains("Congratulation Jelly! Accomplished quiz round-3"));

		Player.Exec("click BottomBar/QuizGame/Result/BtnBack");
		Assert.True(Player.WaitUntil(() => GameObject.Find("UI Root").GetComponent<QuizMainUI>().IsActiveQuizMain(), 40));
		Assert.Equal("icon_btn_bell_on", Sprite(Round(3) + "/iconStat"));
	}

	[Fact]
	public void AHintComesByAnAdOrForGoldAndLeavingMidRoundAsksFirst()
	{
		ToQuizMain(10);
		StartRound(2);
		// Answer asserts the shown question is listed, and its answer picks out the same entry's
		// hint.
		string hint = GameDataManager.instance.QuizList.Find(q => q.answer == Answer()).hint;
		Player.Exec("click BottomBar/QuizGame/BtnHint");
		Player.Exec("wait 0.1");
		Assert.Contains("Unity Ads: ad shown", Player.Exec("click Dialog_confirm(Clone)/BtnOK"));
		Player.Exec("wait 0.05");
		Assert.Equal(hint, Label("ClientArea/QuizGame/Answer/Hint"));
		Assert.True(Find("ClientArea/QuizGame/Answer/Hint").activeSelf);
		Assert.False(Find("BottomBar/QuizGame/BtnHint").activeSelf);

		// With this setting at 0 the hint costs gold instead of an ad.
		GameDataManager.GetSetting("quiz_advertisement_in_game").v_int = 0;
		// A wrong answer moves on, and Answer waits for the next question before the next hint.
		Type("x");
		Answer();
		UserDataManager.instance.Gold = 700;
		Player.Exec("click BottomBar/QuizGame/BtnHint");
		Player.Exec("wait 0.1");
		Player.Exec("click Dialog_confirm(Clone)/BtnOK");
		// 700 minus 200 left: each gold hint costs 500 here, so the second finds 200 too little
		// and leaves gold and hint untouched.
		Assert.Equal(200ul, UserDataManager.instance.Gold);
		Assert.True(Find("ClientArea/QuizGame/Answer/Hint").activeSelf);
		Type("x");
		Answer();
		Player.Exec("click BottomBar/QuizGame/BtnHint");
		Player.Exec("wait 0.1");
		Player.Exec("click Dialog_confirm(Clone)/BtnOK");
		Player.Exec("wait 0.1");
		Assert.Contains("Not enough money", Dialog());
		Player.Exec("click Dialog_notice(Clone)/BtnOK");
		Assert.Equal(200ul, UserDataManager.instance.Gold);
		Assert.False(Find("ClientArea/QuizGame/Answer/Hint").activeSelf);

		Player.Exec("wait 0.1");
		Player.Exec("click TopBar/QuizGame/BtnBack");
		Player.Exec("wait 0.1");
		Assert.Contains("Are you sure to quit?", Dialog());
		Player.Exec("click Dialog_confirm(Clone)/BtnOK");
		Assert.True(Player.WaitUntil(() => GameObject.Find("UI Root").GetComponent<QuizMainUI>().IsActiveQuizMain(), 5));
	}

	[Fact]
	public void TheAllRoundRewardPaysOnceAllThreeRoundsAreComplete()
	{
		ToQuizMain(10);
		Player.Exec("click ClientArea/QuizMain/Round/BtnRewardAllRound");
		Assert.DoesNotContain("Reward!", Dialog());

		// Both stats are set to all three rounds, then the test goes out and back in so the screen
		// reads them.
		UserDataManager.instance.QuizCompleteStat = 7;
		UserDataManager.instance.QuizParticipateStat = 7;
		Player.Exec("key Escape");
		Player.Exec("wait 2");
		Player.Exec("click BottomBar/Lobby/BtnQuiz/BtnGo");
		Player.Exec("wait 2");
		ulong gold = UserDataManager.instance.Gold;
		Player.Exec("click ClientArea/QuizMain/Round/BtnRewardAllRound");
		Player.Exec("wait 0.1");
		Assert.Contains("Reward! [ffc81f]300,000Golds[-]", Dialog());
		Player.Exec("click Dialog_notice(Clone)/BtnOK");
		Assert.Equal(gold + 300000, UserDataManager.instance.Gold);
		// Once paid, Done replaces the bells and a second click pays nothing.
		Assert.True(Find("ClientArea/QuizMain/Round/BtnRewardAllRound/Done").activeSelf);
		Assert.False(Find("ClientArea/QuizMain/Round/BtnRewardAllRound/Bells").activeSelf);
		Player.Exec("wait 0.1");
		Player.Exec("click ClientArea/QuizMain/Round/BtnRewardAllRound");
		Assert.DoesNotContain("Reward!", Dialog());
	}

	[Fact]
	public void RegisteringAQuizOpensTheRegistPageInTheWebView()
	{
		ToQuizMain(10);
		Player.Exec("click ClientArea/QuizMain/BtnRegistQuiz");
		Player.Exec("wait 0.1");
		Assert.Contains("Are you sure move to regist quiz?", Dialog());
		Player.Exec("click Dialog_confirm(Clone)/BtnOK");
		Assert.Equal("http://quiz.local/regist", Devices.WebViewDevice.LastUrl);
	}

	[Fact]
	public void ARoundIsClosedOutsideItsTimeWindow()
	{
		// 15.99 h is 15:59:24; the server clock is then moved to 16:00, one second past round 2's
		// window.
		ToQuizMain(15.99);
		now = DateTime.Today.AddHours(16);
		Player.Exec("click " + Round(2) + "/btn");
		Player.Exec("wait 0.1");
		Assert.Contains("This Round is closed now", Dialog());
		Assert.NotEqual("1/10", Label("TopBar/QuizGame/ProgressBar/txt"));
	}

	[Fact]
	public void TheQuizMainRefreshesOnTheHourAndResetsYesterdaysRounds()
	{
		// The refresh is due on the next hour of this machine's clock; the server's clock stands 3 s before it.
		DateTime hour = DateTime.Now.AddMinutes(60);
		// Truncating to the hour gives the next full hour, e.g. 14:25 becomes 15:25 and then
		// 15:00; the quiz clock starts 3 s before it, as hours since today's midnight.
		hour = new DateTime(hour.Year, hour.Month, hour.Day, hour.Hour, 0, 0);
		ToQuizMain((hour.AddSeconds(-3) - DateTime.Today).TotalHours);
		UserDataManager.instance.QuizCompleteStat = 7;
		// A last date of yesterday makes the refresh clear the completed rounds, turning the bells
		// off and a round back to play.
		UserDataManager.instance.QuizLastDate = DateTime.Today.AddDays(-1).ToString();

		Player.Exec("wait 4");
		Assert.Equal(0u, UserDataManager.instance.QuizCompleteStat);
		Assert.Equal("icon_btn_bell_off", Sprite("ClientArea/QuizMain/Round/BtnRewardAllRound/Bells/Bell-1"));
		Assert.Contains("icon_btn_play", Player.Exec("dump UI Root/ClientArea/QuizMain/Round"));
	}
}
