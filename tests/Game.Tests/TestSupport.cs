using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>The engine is one static world, so tests run one at a time over their own preferences folder.</summary>
	static class TestSupport
	{
		public static readonly string PrefsDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

		[ModuleInitializer]
		internal static void UseTemporaryPreferences()
		{
			Directory.CreateDirectory(PrefsDir);
			Environment.SetEnvironmentVariable("GAME_PREFS_DIR", PrefsDir);
		}
	}
}
