using System;
using System.IO;
using PowerTools.Quest;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the game from the start command's text player, in a save folder of its own.</summary>
public abstract class Play : IDisposable
{
	protected readonly string SaveDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	protected TextPlayer Player;
	StringWriter m_output = new StringWriter();

	protected Play()
	{
		Environment.SetEnvironmentVariable("QUEST_SAVE_DIR", SaveDir);
		Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
	}

	/// <summary>Starts the game (or starts it again) and returns what it printed.</summary>
	protected string Start(bool debug = false)
	{
		m_output = new StringWriter();
		UnityEngine.Debug.Out = m_output;
		Player = new TextPlayer(debug);
		return Take();
	}

	/// <summary>Runs the player's lines and returns what the game printed meanwhile.</summary>
	protected string Run(params string[] lines)
	{
		foreach (string line in lines)
			if (!Application.Quitting) Player.Execute(line);
		return Take();
	}

	string Take()
	{
		string text = m_output.ToString();
		m_output.GetStringBuilder().Clear();
		return text;
	}

	/// <summary>From a new game: the paperweight, the shard, the hour set to 2, then the light aimed at the drowsy master.</summary>
	protected static readonly string[] WakeTheMaster =
	{
		"click New", "click Window", "click Mirror", "click Paperweight", "click Clock", "use Paperweight on Pendulum",
		"click Minutes", "click exit", "wait 1.5", "use Shard on Light", "point SweetSpot",
	};

	/// <summary>From the Cave's study: the first visit to the stable, which ends back in the Cave.</summary>
	protected static readonly string[] FirstStableVisit = { "click Hall", "click Kitchen", "click Yard", "click Stable" };

	/// <summary>From the Cave's study after the first stable visit: the skull, three right answers to Otto, the Dungeon.</summary>
	protected static readonly string[] SkullToOttoAndDungeon =
	{
		"click Hall", "click Kitchen", "click Yard", "click Stable", "click Skull", "click Yard", "click Kitchen", "click Hall",
		"click Book7", "use Skull on Otto", "wait 5", "use VentriBook on Book9", "wait 5", "use VentriBook on Book4", "wait 5",
		"use VentriBook on Book6", "wait 5", "look Otto", "click Otto", "click Dungeon",
	};

	protected static int Count(string text, string part) => text.Split(part).Length - 1;

	protected static GlobalScript Globals => (GlobalScript)PowerQuest.Get.GetScript(typeof(GlobalScript));

	public void Dispose()
	{
		UnityEngine.Debug.Out = Console.Out;
		if (Directory.Exists(SaveDir)) Directory.Delete(SaveDir, true);
	}
}
