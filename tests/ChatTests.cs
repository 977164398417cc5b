using System;
using System.Collections.Generic;
using System.IO;
using JellyBubble;
using UnityEngine;
using Xunit;

// Chat from the player's start: the lobby joins a channel on the chat server stand-in, BtnChat asks
// for a nickname and opens the chat window, messages, channels.
public class ChatTests
{
	static JJChatManager Chat
	{
		get { return JJChatManager.Instance; }
	}

	// Gives the mini bar's label (the bar is hidden while the chat window is open).
	static UILabel StartInLobby()
	{
		Player.Boot(Path.Combine(Path.GetTempPath(), "jellybubble-test-" + Guid.NewGuid().ToString("N")));
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "LobbyScene" && Chat.User.currChannel > 0, 20));
		return GameObject.Find("ChatControl/MiniChatBar/Txt").GetComponent<UILabel>();
	}

	// The nickname given, the chat window open and joined again under that name.
	static UILabel OpenChat(string nick)
	{
		var miniBar = StartInLobby();
		Player.Exec("click ChatControl/BtnChat");
		Player.Exec("wait 0.1");
		Player.Exec("type InputName " + nick);
		Player.Exec("click DialogPopupNick(Clone)/BtnOK");
		Assert.True(Player.WaitUntil(() => ChatDialogOpen() && ListHas("Connected to channel"), 3));
		return miniBar;
	}

	static Transform UIRoot(string path)
	{
		return GameObject.Find("UI Root").transform.Find(path);
	}

	static bool ChatDialogOpen()
	{
		return UIRoot("TopBar/ChatDlg").gameObject.activeSelf;
	}

	// A row of the chat window's list shows the text.
	static bool ListHas(string text)
	{
		foreach (var label in UIRoot("TopBar/ChatDlg/wndTranslation/ChatArea/ScrollView").gameObject.GetComponentsInChildren<UILabel>())
			if (label.text.Contains(text))
				return true;
		return false;
	}

	[Fact]
	public void TheLobbyJoinsChannelOne()
	{
		StartInLobby();

		Assert.Equal(1, Chat.User.currChannel);
	}

	[Fact]
	public void BtnChatAsksForANicknameFirstThenOpensTheChatWindow()
	{
		StartInLobby();
		Player.Exec("click ChatControl/BtnChat");
		Player.Exec("wait 0.1");

		Assert.Contains("DialogPopupNick", Player.Exec("dump Dialog Root"));
		Assert.False(ChatDialogOpen());

		Player.Exec("type InputName Jelly");
		Player.Exec("click DialogPopupNick(Clone)/BtnOK");

		Assert.True(Player.WaitUntil(() => ChatDialogOpen() && ListHas("Connected to channel 0001"), 3));
		Assert.Equal("Jelly", Chat.User.userName);
	}

	[Fact]
	public void TheNicknameIsAskedOnceAndKeptOverARestart()
	{
		OpenChat("Jelly");
		Player.Exec("key Escape");
		Player.Exec("click ChatControl/BtnChat");

		Assert.True(Player.WaitUntil(ChatDialogOpen, 1));
		Assert.DoesNotContain("DialogPopupNick", Player.Exec("dump Dialog Root"));

		Player.Exec("quit");
		Player.Boot(null);
		Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "LobbyScene" && Chat.User.currChannel > 0, 20));
		Assert.Equal("Jelly", Chat.User.userName);
	}

	[Fact]
	public void AMessageSentShowsInTheListAndTheMiniBarWithSlangMasked()
	{
		var miniBar = OpenChat("Jelly");

		Player.Exec("type ChatInput you are stupid");

		Assert.True(Player.WaitUntil(() => ListHas("[Jelly]: you are ******"), 2));
		Assert.Equal("[Jelly]: you are ******", miniBar.text);
	}

	// Off gives BtnChat's width to the mini bar, on takes it back; the line is cut to the bar again.
	[Fact]
	public void ChatOffHidesBtnChatAndOnShowsItWithTheMiniBarsLineWhole()
	{
		var miniBar = StartInLobby();
		Chat.SendSystemMessage("Congratulation Jelly! Accomplished quiz round-1");
		Assert.True(Player.WaitUntil(() => miniBar.text.StartsWith("Congratulation"), 2));

		Player.Exec("click TopBar/Lobby/BtnChatOnOff");
		Assert.Null(Player.FindActive("ChatControl/BtnChat"));
		string printed = Player.Exec("click TopBar/Lobby/BtnChatOnOff");

		Assert.DoesNotContain("Exception", printed);
		Assert.NotNull(Player.FindActive("ChatControl/BtnChat"));
		Assert.Equal("Congratulation Jelly! Accomplished quiz round-1", miniBar.text);
	}

	[Fact]
	public void TheChannelChangesToTheOneTyped()
	{
		OpenChat("Jelly");

		Player.Exec("type InputCh 12");

		Assert.True(Player.WaitUntil(() => Chat.User.currChannel == 12 && ListHas("Connected to channel 0012"), 2));
	}

	[Fact]
	public void AChannelOutsideOneToMaxIsRefusedWithTheAlert()
	{
		OpenChat("Jelly");

		Player.Exec("type InputCh 10000");
		Player.Exec("wait 0.5");

		Assert.Contains("(Available to connect : 1~9999)", Player.Exec("dump Dialog Root"));
		Assert.Equal(1, Chat.User.currChannel);
	}

	// What a best record (MainScene) and a won quiz round (QuizGameUI) send: a system message,
	// shown to the room in the mini bar and the list.
	[Fact]
	public void ASystemMessageShowsInTheMiniBarAndTheList()
	{
		var miniBar = OpenChat("Jelly");

		Chat.SendSystemMessage("Congratulation Jelly! Accomplished quiz round-1");

		Assert.True(Player.WaitUntil(() => ListHas("Congratulation Jelly! Accomplished quiz round-1"), 2));
		Assert.Equal("Congratulation Jelly! Accomplished quiz round-1", miniBar.text);

		// A short one of wide glyphs that leaves the bar less than two glyphs' room: cut, with "...".
		string wide = new string('가', 31);
		Chat.SendSystemMessage(wide);

		Assert.DoesNotContain("Exception", Player.Exec("wait 0.5"));
		Assert.True(ListHas(wide));
		Assert.EndsWith("...", miniBar.text);
	}

	[Fact]
	public void SlangInfoFindsAForbiddenWordWhereItStandsAndPassesACleanOne()
	{
		var slang = new SlangInfo();
		slang.LoadSlangs(new Dictionary<uint, string> { { 1, "stupid" }, { 2, "idiot" } });
		var found = new List<Pair<int, int>>();
		int count = 0;

		Assert.True(slang.FindSlang("sostupid!", ref found, ref count));
		Assert.Equal(1, count);
		Assert.Equal(2, found[0].First);
		Assert.Equal(8, found[0].Second);
		Assert.False(slang.FindSlang("hello", ref found, ref count));
		Assert.False(slang.FindSlang("hello"));
	}
}
