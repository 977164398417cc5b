/*
 * Tests for UserDataManager. One test saves a user's gold, gems, scores and avatars, starts again
 * on the same device folder, and checks that Init restores them. The other checks which dialog
 * counts as the peak of the dialog stack.
 */
using System.IO;
using Protocol;
using UnityEngine;
using Xunit;

public class UserDataManagerTests
{
	// A device with nothing on it yet, or the same device started again.
	static UserDataManager Start(string dataPath)
	{
		// DataPath is set before Reset, so the instance returned afterwards belongs to this device
		// folder.
		Runtime.DataPath = dataPath;
		Runtime.Reset();
		return UserDataManager.instance;
	}

	static string NewDevice()
	{
		return Path.Combine(Path.GetTempPath(), "udm-" + Path.GetRandomFileName());
	}

	[Fact]
	public void SavedUserLoadsAgainWithGoldGemsScoresAndAvatars()
	{
		string device = NewDevice();
		var udm = Start(device);
		udm.Init();
		udm.GainGold(1200);
		udm.PayGold(200);
		udm.GainGem(30);
		udm.Score = 420;
		udm.MaxScore = 990;
		udm.CollectAvatar(new MsgShopCostume { uid = 11 }, 1);
		udm.SelectedAvatar = 11;
		udm.SaveUser();

		udm = Start(device);
		// A fresh start has not loaded anything until Init runs.
		Assert.False(udm.IsStatOn(UserDataManager.UserStat.Loaded));
		udm.Init();

		Assert.True(udm.IsStatOn(UserDataManager.UserStat.Loaded));
		// Gaining 1200 and paying 200 leaves 1000, while accumulatedGold keeps the full 1200 that
		// was gained.
		Assert.Equal(1000UL, udm.Gold);
		Assert.Equal(30UL, udm.Gem);
		Assert.Equal(990u, udm.MaxScore);
		Assert.Equal(420u, udm.user.score);
		Assert.Equal(1200UL, udm.user.accumulatedGold);
		Assert.Equal(11u, udm.SelectedAvatar);
		Assert.True(udm.CollectedAvatars.ContainsKey(11));
	}

	[Fact]
	public void PeakIsTheTopDialogOrAnUnpushedOneWhileNoneIsPushed()
	{
		var udm = Start(NewDevice());
		var result = new GameObject("Dialog_result");
		var notice = new GameObject("Dialog_notice");

		// With nothing pushed, any dialog passes as the peak.
		Assert.True(udm.IsPeakDialog(result));

		udm.PushDialog(notice);
		Assert.False(udm.IsPeakDialog(result));
		Assert.True(udm.IsPeakDialog(notice));

		udm.PopDialog();
		Assert.True(udm.IsPeakDialog(result));
	}
}
