using System;
using System.IO;
using System.Reflection;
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

		public static void Set(object target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					f.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}
	}
}
