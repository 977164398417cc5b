using System;
using System.IO;
using System.Reflection;

// Engine state is static: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
// Each test has servers of its own: what they keep (the ranking's rows) goes to a fresh folder.
[assembly: FreshServers]

public class FreshServersAttribute : Xunit.Sdk.BeforeAfterTestAttribute
{
	public override void Before(MethodInfo methodUnderTest)
	{
		Player.ServerPath = Path.Combine(Path.GetTempPath(), "jellybubble-servers-" + Guid.NewGuid().ToString("N"));
	}
}
