/*
 * Builds a pool of eight copies of a GameSound template and checks that each grab is a separate
 * object carrying the template's FX type and AudioSource volume.
 */
using JellyBubble;
using UnityEngine;
using Xunit;

public class ObjectPoolTests
{
	[Fact]
	public void PoolHandsOutCopiesOfItsTemplateAndTakesThemBack()
	{
		Runtime.Reset();
		var template = new GameSound { FxType = FX.Coin, Object = new GameObject("Coin") };
		template.Object.AddComponent<AudioSource>().volume = 0.4f;
		var pool = new CircularObjectPool<GameSound>();
		pool.Initialize(template, 8);

		GameSound first = pool.GrabFront();
		GameSound second = pool.GrabFront();
		Assert.NotSame(template.Object, first.Object);
		Assert.NotSame(first.Object, second.Object);
		Assert.Equal(FX.Coin, first.FxType);
		Assert.Equal(0.4f, first.GameAudio.volume);

		pool.PushBack(first);
		pool.PushBack(second);
		// The first item pushed back is the next one grabbed.
		Assert.Same(first, pool.GrabFront());
	}
}
