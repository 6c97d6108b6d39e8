// The base of every test: a fresh world booted by the host, with its own application-data folder.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable {

	protected readonly string AppData = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected readonly StringWriter Out = new StringWriter();

	protected GameTest () {
		Directory.CreateDirectory(AppData);
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
		Console.SetOut(Out);
		Screen.SetResolution(1280, 720, false);
	}

	/// The save folder that GameManager writes to.
	protected string SaveDir {
		get { return Directory.GetDirectories(AppData, "*", SearchOption.AllDirectories).First(d => File.Exists(Path.Combine(d, "player.dat"))); }
	}

	protected static GameManager Manager { get { return GameManager.Instance; } }

	/// Boots; the test process shares its name with other dotnet processes, so StartupControl's
	/// "another copy runs" quit is taken back (MenuTests checks it with real copies).
	protected void Boot () {
		Host.Boot();
		World.QuitRequested = false;
	}

	/// Boots with a fixed random seed, then adds and loads a player as the menu does.
	protected void BootWithPlayer (string name, int seed = 7) {
		UnityEngine.Random.InitState(seed);
		Boot();
		Manager.LoadPlayerData(Manager.AddPlayer(name));
	}

	protected void Run (params string[] lines) { foreach (string l in lines) Host.Execute(l); }

	protected static BoardLogic Logic { get { return BoardLogic.Instance; } }

	protected static string Text (string path) { return GameObject.Find(path).GetComponent<UnityEngine.UI.Text>().text; }

	/// Lets the board come to rest (no chip moving), then half a second more.
	protected void Settle () {
		for (int i = 0; i < 300 && !Logic.AllowShuffle(); i++) Host.Frame();
		Run("wait 0.5");
	}

	public void Dispose () {
		Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
		Assert.Empty(World.Errors);
		Directory.Delete(AppData, true);
	}
}
