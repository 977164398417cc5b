/*
 * Checks that UserEncData keeps 64-bit gold and 32-bit score values exact through its getters and
 * setters, and that EncData refuses to read a value whose stored bytes were changed.
 */
using System;
using System.Reflection;
using JellyBubble;
using Protocol;
using Xunit;

public class EncDataTests
{
	[Fact]
	public void UserEncDataKeepsGoldGemsAndScores()
	{
		var enc = new UserEncData(new MsgUser { gold = 5000000000UL, gem = 12, maxScore = 4000000000u, score = 1 });
		enc.Score = 77;
		enc.Gold += 1;

		Assert.Equal(5000000001UL, enc.Gold);
		Assert.Equal(12UL, enc.Gem);
		Assert.Equal(4000000000u, enc.MaxScore);
		Assert.Equal(77u, enc.Score);
	}

	[Fact]
	public void EncDataRefusesAValueChangedBehindItsBack()
	{
		var gold = new EncData<ulong>(300);
		object roam = typeof(EncData<ulong>).GetField("_cryptoValue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gold);
		var buffers = (byte[])roam.GetType().GetField("_buffers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(roam);
		var at = (int)roam.GetType().GetField("_indicator", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(roam);

		// Flipping every bit of the byte at _indicator, a private index reached by reflection,
		// must make the Value getter throw.
		buffers[at] ^= 0xFF;

		Assert.Throws<AccessViolationException>(() => gold.Value);
	}
}
