/*
 * Replays example.txt one line at a time through Runner from a fresh engine and prefs file,
 * capturing console output to check that the first scenario is won and the menu then shows the
 * next one. The original console writer is restored in finally even if a line throws.
 */
using System;
using System.IO;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class HostTests {

	[Fact]
	public void ExampleInputPlaysTheFirstScenarioToItsEnd() {
		UnityEngine.Engine.Reset();
		UnityEngine.PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		var output = new StringWriter();
		var stdout = Console.Out;
		Console.SetOut(output);
		try {
			Host.Scene.Build();
			foreach(var line in File.ReadLines(Path.Combine(AppContext.BaseDirectory, "example.txt"))) {
				Host.Runner.Run(line);
			}
		} finally {
			Console.SetOut(stdout);
		}
		Assert.Contains("\"First Command\"", output.ToString());
		Assert.Matches("titleLbl \\(.*\\) \"Victory\"", output.ToString());
		Assert.Contains("\"Minefields\"", output.ToString());
		Assert.Null(Game.instance);
		Assert.IsType<SinglePlayerMenuWindow>(MiroRix.UI.WindowManager.instance.GetCurrentWindow());
	}
}
