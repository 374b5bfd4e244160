// What every game test starts from: a fresh scene in the engine stand-in, and a home folder of its own for the save.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected static readonly string Home = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("HOME", Home);
		Directory.CreateDirectory(Path.Combine(Home, "Documents"));
		EngineHost.Reset();
	}

	public void Dispose()
	{
		EngineHost.Reset();
	}

	// A component on a new GameObject of the scene, as the scene would hold it.
	protected static T Add<T>(string name = null) where T : Component
	{
		return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
	}

	// Runs frames until the condition holds (at most max frames); true if it held.
	protected static bool RunUntil(Func<bool> condition, int max = 600)
	{
		for (int i = 0; i < max && !condition(); i++) EngineHost.Step();
		return condition();
	}
}
