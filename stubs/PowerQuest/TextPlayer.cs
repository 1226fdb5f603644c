// Stand-in for the game's window: a text player. It reads one command a line, turns it into the
// player's mouse and keys, runs the engine's frames until the game is idle, and prints what a player
// would see and hear. The program's Main.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace PowerTools.Quest
{
	public class TextPlayer
	{
		/// <summary>How long a command may keep the game busy before the player reads the next one.</summary>
		const float MaxBusySeconds = 1200;
		public PowerQuest Engine { get; }
		bool m_pointing;
		string m_hoverShown;

		public TextPlayer(bool debug)
		{
			Debug.isDebugBuild = debug;
			Input.Reset();
			Application.Quitting = false;
			Engine = new PowerQuest();
			Engine.Start();
			RunUntilIdle();
		}

		public static int Main(string[] args)
		{
			TextPlayer player = new TextPlayer(args.Contains("--debug"));
			string line;
			while (!Application.Quitting && (line = Console.ReadLine()) != null) player.Execute(line);
			return 0;
		}

		/// <summary>
		/// Runs one line: a command, then "&amp; S COMMAND" parts, each given S seconds after the one before
		/// while the game may still be busy, then frames until the game is idle.
		/// </summary>
		public void Execute(string line)
		{
			string[] parts = line.Split('&');
			try
			{
				Do(parts[0]);
				foreach (string part in parts.Skip(1))
				{
					string[] words = part.Trim().Split(' ', 2);
					RunFrames(float.Parse(words[0], CultureInfo.InvariantCulture));
					Do(words.Length > 1 ? words[1] : "");
				}
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
			{
				Debug.Log($"Can't read \"{line.Trim()}\": {e.Message}");
			}
			RunUntilIdle();
		}

		void Do(string command)
		{
			string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return;
			string verb = words[0].ToLowerInvariant(), rest = string.Join(" ", words.Skip(1));
			switch (verb)
			{
				case "click": Click(rest, 0); break;
				case "look": Click(rest, 1); break;
				case "use":
					int on = Array.FindIndex(words, w => w.Equals("on", StringComparison.OrdinalIgnoreCase));
					if (on < 2) { Debug.Log("Write: use ITEM on NAME"); break; }
					string itemName = string.Join(" ", words.Skip(1).Take(on - 1));
					Inventory item = Engine.FindClickable("I." + itemName) as Inventory;
					if (item == null) { Debug.Log($"You don't have {itemName}."); break; }
					Engine.ActiveInventory = item;
					Click(string.Join(" ", words.Skip(on + 1)), 0);
					break;
				case "walk":
					Vector2? place = Place(rest);
					if (place == null) { Debug.Log($"There is no {rest} here."); break; }
					Mouse(place.Value, null, false);
					Input.Click(0);
					break;
				case "point":
					Vector2? at = Place(rest);
					if (at == null) { Debug.Log($"There is no {rest} here."); break; }
					Mouse(at.Value, Engine.FindClickable(rest), true);
					break;
				case "key":
					foreach (KeyCode key in Keys(rest)) { Input.Press(key); Input.Release(key); }
					break;
				case "hold": foreach (KeyCode key in Keys(rest)) Input.Press(key); break;
				case "release": foreach (KeyCode key in Keys(rest)) Input.Release(key); break;
				case "option":
					if (!Engine.ChooseOption(rest)) Debug.Log($"There is no option {rest} to choose.");
					break;
				case "gui":
				case "drag":
					Gui gui = words.Length > 2 ? Engine.FindGui(words[1]) : null;
					GuiControl control = gui?.Controls.FirstOrDefault(c => c.Visible && (c.ScriptName.Equals(words[2], StringComparison.OrdinalIgnoreCase) || string.Equals(c.Text, string.Join(" ", words.Skip(2)), StringComparison.OrdinalIgnoreCase)));
					if (control == null || !control.Clickable) { Debug.Log($"There is no {string.Join(" ", words.Skip(1))} to click."); break; }
					if (verb == "drag") control.Ratio = Math.Clamp(float.Parse(words[3], CultureInfo.InvariantCulture), 0, 1);
					Engine.ClickGui(gui, control, verb == "drag");
					break;
				case "inv":
					Debug.Log("Inventory: " + string.Join(", ", Engine.State.Inventory));
					break;
				case "wait": RunFrames(float.Parse(rest, CultureInfo.InvariantCulture)); break;
				case "quit": Application.Quitting = true; break;
				default: Debug.Log($"Unknown command: {command.Trim()}"); break;
			}
		}

		static KeyCode[] Keys(string keys) => keys.Split('+').Select(k => Enum.Parse<KeyCode>(k.Trim(), true)).ToArray();

		Vector2? Place(string place)
		{
			string[] xy = place.Split(' ');
			if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
				return new Vector2(x, y);
			return Engine.FindPlace(place);
		}

		void Click(string name, int button)
		{
			if (name.Length > 0)
			{
				QuestClickable target = Engine.FindClickable(name);
				if (target == null) { Debug.Log($"There is no {name} here."); return; }
				if (!target.ClickableNow) Debug.Log($"({target.ScriptName} can't be clicked now)");
				Mouse(target.Position, target, false);
			}
			Input.Click(button);
		}

		void Mouse(Vector2 position, QuestClickable over, bool pointing)
		{
			Engine.MousePosition = position;
			Engine.MouseOver = over;
			m_pointing = pointing;
			m_hoverShown = null;
		}

		void Frame()
		{
			Engine.Frame();
			if (!m_pointing) return;
			Gui hover = Engine.GetGui("HoverText");
			GuiControl label = hover.GetControl("Text");
			string shown = hover.Visible && label.Visible ? label.Text ?? "" : "";
			if (shown != m_hoverShown) Debug.Log(shown.Length > 0 ? $"(hover: {shown})" : "(no hover text)");
			m_hoverShown = shown;
		}

		void RunFrames(float seconds)
		{
			for (int i = 0; i < seconds / PowerQuest.FrameStep && !Application.Quitting; i++) Frame();
		}

		void RunUntilIdle()
		{
			for (int i = 0, idle = 0; i < MaxBusySeconds / PowerQuest.FrameStep && !Application.Quitting; i++)
			{
				Frame();
				idle = Engine.Idle && !Input.Pending ? idle + 1 : 0;
				if (idle >= 2) return;
			}
			if (!Application.Quitting) Debug.Log("(the game is still busy)");
		}
	}
}
