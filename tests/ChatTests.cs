using System.Collections.Generic;
using JellyBubble;
using Xunit;

public class ChatTests
{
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
