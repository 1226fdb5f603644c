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

	protected static GlobalScript Globals => (GlobalScript)PowerQuest.Get.GetScript(typeof(GlobalScript));

	public void Dispose()
	{
		UnityEngine.Debug.Out = Console.Out;
		if (Directory.Exists(SaveDir)) Directory.Delete(SaveDir, true);
	}
}
