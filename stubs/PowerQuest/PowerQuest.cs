// Stand-in for the PowerQuest engine (E): builds the game's objects from the editor's name lists and
// the data file, runs frames in simulated time, runs the scripts' coroutines, dispatches clicks to the
// scripts' handlers by name, and keeps timers, dialog trees, saves and settings. Not PowerQuest itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;

namespace PowerTools.Quest
{
	/// <summary>The game's state that no object holds; saved with the objects' fields.</summary>
	public class GameState
	{
		public string Room, Active, DisplayBoxGui = "DisplayBox";
		public List<string> Inventory = new List<string>(), EverHad = new List<string>(), Occurred = new List<string>(), Expired = new List<string>();
		public Dictionary<string, float> Timers = new Dictionary<string, float>();
		public Dictionary<string, bool> ClickablesBefore;
	}

	/// <summary>What the editor's scenes hold and the code needs (src/GameData.json).</summary>
	public class GameData
	{
		public string StartRoom, Player;
		public string[][] Languages;
		public string[] ModalGuis, ShownGuis;
		public Dictionary<string, string> Characters;
		public Dictionary<string, RoomData> Rooms;
		public class RoomData
		{
			public Dictionary<string, ObjectData> Props, Hotspots;
			public Dictionary<string, float[]> Points, Regions;
		}
		public class ObjectData
		{
			public bool Visible = true, Clickable = true;
			public bool? Light;
			public float[] Position;
			public ColliderData Collider;
		}
		public class ColliderData
		{
			public bool Enabled = true;
			public int Layer;
			public string Tag;
			public float[] Size;
		}
	}

	public class PowerQuest : Singleton<PowerQuest>
	{
		/// <summary>
		/// Each Frame advances time by the fixed FrameStep times the debug multiplier, not by
		/// Unity's real frame time as PowerQuest does, and every character walks at the one
		/// WalkSpeed, unlike PowerQuest, where each character has a walk speed of its own.
		/// </summary>
		public const float FrameStep = 1 / 30f, WalkSpeed = 150;

		class Routine : Coroutine
		{
			public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
			public Routine Wait;
			public bool Done;
			public Action OnDone;
		}

		class SaveFile
		{
			public string Description;
			public GameState State;
			public Dictionary<string, Dictionary<string, string>> Objects;
		}

		static readonly YieldInstruction s_break = new YieldInstruction(), s_consume = new YieldInstruction(), s_roomChange = new YieldInstruction();
		static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
		static readonly Assembly s_game = typeof(PowerQuest).Assembly;

		readonly GameData m_data;
		Dictionary<Type, object> m_scripts;
		Dictionary<string, Room> m_rooms;
		Dictionary<string, Character> m_characters;
		Dictionary<string, Inventory> m_items;
		Dictionary<string, DialogTree> m_dialogs;
		Dictionary<string, Gui> m_guis;
		object m_global;
		Room m_room, m_pendingRoom;
		DialogTree m_dialog, m_previousDialog, m_pendingDialog;
		bool m_dialogStop, m_skipLine, m_skipping;
		Routine m_blocking;
		readonly List<Routine> m_background = new List<Routine>();
		readonly HashSet<string> m_inRegion = new HashSet<string>();
		int m_pendingRestore;
		string[] m_pendingRestart;
		float m_dt;
		QuestClickable m_clicked;

		public GameState State { get; private set; }
		public QuestSettings Settings { get; private set; } = new QuestSettings();
		public QuestCursor Cursor { get; } = new QuestCursor();
		public QuestCamera Camera { get; } = new QuestCamera();
		public TimeSystem Time { get; } = new TimeSystem();
		public static SystemAudio SystemAudio { get; } = new SystemAudio();
		public LanguageData[] Languages { get; }
		/// <summary>Game time in seconds; it stands still while a menu pauses the game.</summary>
		public float GameTime { get; private set; }
		public Vector2 MousePosition;
		public QuestClickable MouseOver;
		public static string SaveFolder => Environment.GetEnvironmentVariable("QUEST_SAVE_DIR")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "manor-game");

		public PowerQuest()
		{
			Get = this;
			using (Stream data = s_game.GetManifestResourceStream("GameData.json"))
				m_data = JsonSerializer.Deserialize<GameData>(data, s_json);
			Languages = m_data.Languages.Select(l => new LanguageData { m_code = l[0], m_description = l[1] }).ToArray();
			if (File.Exists(SettingsPath)) Settings = JsonSerializer.Deserialize<QuestSettings>(File.ReadAllText(SettingsPath), s_json);
		}

		public void Start() => NewGame(m_data.StartRoom, null);

		#region Scripts' calls
		public YieldInstruction Break => s_break;
		public YieldInstruction ConsumeEvent => s_consume;
		public bool IsDebugBuild => Debug.isDebugBuild;
		public bool Paused => m_guis.Values.Any(g => g.Modal && g.Visible);
		public Gui FocusedGui => m_guis.Values.Where(g => g.Modal && g.Visible).OrderBy(g => g.ShownOrder).LastOrDefault();
		public string DisplayBoxGui { get => State.DisplayBoxGui; set => State.DisplayBoxGui = value; }
		public IInventory ActiveInventory { get => GetPlayer().ActiveInventory; set => GetPlayer().ActiveInventory = value; }
		public object GetScript(Type type) => m_scripts[type];
		public Room GetCurrentRoom() => m_room;
		public Room GetRoom(string name) => m_rooms[name];
		public Character GetPlayer() => m_characters[m_data.Player];
		public Character GetCharacter(string name) => m_characters[name];
		public Inventory GetInventory(string name) => m_items[name];
		public List<IInventory> GetInventoryItems() => m_items.Values.Cast<IInventory>().ToList();
		public Gui GetGui(string name) => m_guis[name];
		public DialogTree GetDialogTree(string name) => m_dialogs[name];
		public DialogTree GetCurrentDialog() => m_dialog;
		public DialogTree GetPreviousDialog() => m_previousDialog;
		public bool GetBlocked() => m_blocking != null || m_dialog != null || m_pendingRoom != null || m_pendingDialog != null;
		public Vector2 GetMousePosition() => MousePosition;
		public IQuestClickable GetMouseOverClickable() => MouseOver != null && MouseOver.ClickableNow ? MouseOver : null;
		public eQuestClickableType GetMouseOverType() => GetMouseOverClickable()?.ClickableType ?? eQuestClickableType.None;
		public string GetMouseOverDescription() => GetMouseOverClickable()?.ScriptName ?? "";

		public bool FirstOccurrence(string key)
		{
			if (State.Occurred.Contains(key)) return false;
			State.Occurred.Add(key);
			return true;
		}

		public void SetTimer(string name, float time)
		{
			State.Expired.Remove(name);
			if (time <= 0) State.Timers.Remove(name);
			else State.Timers[name] = time;
		}

		/// <summary>True once after the timer has run out.</summary>
		public bool GetTimerExpired(string name) => State.Expired.Remove(name);

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Routine r = new Routine();
			r.Stack.Push(routine);
			m_background.Add(r);
			Step(r);
			return r;
		}

		public Coroutine Wait(float time) => StartCoroutine(WaitRoutine(time, false));
		public Coroutine WaitSkip(float time) => StartCoroutine(WaitRoutine(time, true));
		public Coroutine WaitWhile(Func<bool> condition) => StartCoroutine(WaitWhileRoutine(condition));
		public IEnumerator WaitFor(Func<IEnumerator> function, bool autoLoadQuestVars = false) => function();
		/// <summary>
		/// These only log and wait for the time given, ignoring skippable, whereas PowerQuest fades
		/// the screen out and back in.
		/// </summary>
		public Coroutine FadeOut(float time = 0.5f, bool skippable = false) { Debug.Log("(fade out)"); return Wait(time); }
		public Coroutine FadeIn(float time = 0.5f, bool skippable = false) { Debug.Log("(fade in)"); return Wait(time); }
		public Coroutine Display(string text) => StartCoroutine(LineRoutine($"[{State.DisplayBoxGui}] {text}", null, false));
		public Coroutine Say(Character character, string text, bool background) => StartCoroutine(LineRoutine($"{character.ScriptName}: {text}", character, background));
		public Coroutine Walk(Character character, Vector2 target) => StartCoroutine(WalkRoutine(character, target));
		public Coroutine WalkToClicked() => GetPlayer().WalkTo(m_clicked);
		public Coroutine FaceClicked() => GetPlayer().Face(m_clicked);

		/// <summary>Changes room once the running script ends; yielded, it ends that script at once.</summary>
		public YieldInstruction ChangeRoom(IRoom room)
		{
			m_pendingRoom = (Room)room;
			return s_roomChange;
		}

		public void StartDialog(DialogTree tree) => m_pendingDialog = tree;
		public void StopDialog() => m_dialogStop = true;
		public void SkipDialog(bool noDelay = true) => m_skipLine = true;

		public void SkipCutscene()
		{
			if (m_blocking == null || m_skipping) return;
			m_skipping = true;
			Debug.Log("(cutscene skipped)");
		}

		public void DisableAllClickablesExcept(params string[] names)
		{
			List<QuestClickable> all = RoomClickables().ToList();
			State.ClickablesBefore = all.ToDictionary(ClickableKey, c => c.m_clickable);
			foreach (QuestClickable c in all.Where(c => !names.Contains(c.ScriptName, StringComparer.OrdinalIgnoreCase)))
				c.m_clickable = false;
		}

		public void RestoreAllClickables()
		{
			foreach (QuestClickable c in RoomClickables())
				if (State.ClickablesBefore != null && State.ClickablesBefore.TryGetValue(ClickableKey(c), out bool clickable)) c.m_clickable = clickable;
			State.ClickablesBefore = null;
		}

		public void ProcessClick(eQuestVerb verb)
		{
			m_clicked = GetMouseOverClickable() as QuestClickable;
			StartBlocking(ClickRoutine(verb, m_clicked));
		}

		public IEnumerator HandleLookAt(IQuestClickable clickable) => ClickChain(eQuestVerb.Look, (QuestClickable)clickable);

		public void NavigateGui(eGuiNav nav)
		{
			Gui gui = FocusedGui;
			if (gui == null) return;
			if (nav == eGuiNav.Cancel) { gui.Hide(); return; }
			if (nav == eGuiNav.Ok) { if (gui.Focus != null && gui.Focus.Visible && gui.Focus.Clickable) ClickGui(gui, gui.Focus, false); return; }
			List<GuiControl> controls = gui.Controls.Where(c => c.Visible && c.Clickable && Method(gui.Script, "OnClick" + c.ScriptName) != null).ToList();
			if (controls.Count == 0) return;
			int step = nav == eGuiNav.Up || nav == eGuiNav.Left ? -1 : 1, index = controls.IndexOf(gui.Focus);
			gui.Focus = controls[index < 0 ? (step > 0 ? 0 : controls.Count - 1) : (index + step + controls.Count) % controls.Count];
			Debug.Log($"[{gui.ScriptName}] focus: {gui.Focus.ScriptName}");
		}

		public void Save(int slot, string description)
		{
			SaveFile file = new SaveFile
			{
				Description = description,
				State = State,
				Objects = StateObjects().ToDictionary(o => o.Key, o => StateFields(o.Value).ToDictionary(f => f.Name, f => Convert.ToString(f.GetValue(o.Value), CultureInfo.InvariantCulture))),
			};
			Directory.CreateDirectory(SaveFolder);
			File.WriteAllText(SlotPath(slot), JsonSerializer.Serialize(file, s_json));
			Debug.Log($"(saved in slot {slot}: {description})");
		}

		/// <summary>Restores the slot once the running script ends; false, with a message, when there is none.</summary>
		public bool RestoreSave(int slot)
		{
			if (!File.Exists(SlotPath(slot))) { Debug.Log($"(there is no save in slot {slot})"); return false; }
			m_pendingRestore = slot;
			return true;
		}

		public void Restart(IRoom room = null, string debugStartFunction = null) => m_pendingRestart = new[] { room?.ScriptName ?? m_data.StartRoom, debugStartFunction };

		public void SaveSettings()
		{
			Directory.CreateDirectory(SaveFolder);
			File.WriteAllText(SettingsPath, JsonSerializer.Serialize(Settings, s_json));
			Debug.Log("(settings saved)");
		}
		#endregion

		#region Text player's calls
		public bool Idle => m_blocking == null && m_pendingRoom == null && m_pendingDialog == null && !RestartPending;
		bool RestartPending => m_pendingRestore != 0 || m_pendingRestart != null;

		public void Frame()
		{
			Input.BeginFrame();
			m_dt = Paused ? 0 : FrameStep * Time.GetDebugTimeMultiplier();
			GameTime += m_dt;
			foreach (string name in State.Timers.Keys.ToList())
				if ((State.Timers[name] -= m_dt) <= 0) { State.Timers.Remove(name); State.Expired.Add(name); }
			foreach (Gui gui in m_guis.Values.ToList()) Invoke(gui.Script, "Update");
			Invoke(m_global, "UpdateNoPause");
			if (!Paused)
			{
				bool blockedBefore = GetBlocked();
				Invoke(m_global, "Update");
				Invoke(m_room?.Script, "Update");
				foreach (Routine r in m_background.ToList()) Step(r);
				m_background.RemoveAll(r => r.Done);
				if (m_blocking != null) Step(m_blocking);
				bool pending = RestartPending;
				if (!pending) UpdateRegions();
				if (m_blocking == null && !pending) StartNext();
				bool left = Input.GetMouseButtonDown(0), right = Input.GetMouseButtonDown(1);
				if ((left || right) && !blockedBefore && !pending && !GetBlocked()) Invoke(m_global, "OnMouseClick", left, right);
			}
			m_skipLine = false;
			if (m_pendingRestore != 0) Restore();
			if (m_pendingRestart != null) NewGame(m_pendingRestart[0], m_pendingRestart[1]);
		}

		public void ClickGui(Gui gui, GuiControl control, bool drag)
		{
			if (m_blocking == null) StartBlocking(Handler(gui.Script, (drag ? "OnDrag" : "OnClick") + control.ScriptName, control));
		}

		public bool ChooseOption(string id)
		{
			DialogOption option = m_dialog?.GetOption(id);
			if (option == null || option.Off || m_blocking != null) return false;
			option.Used = true;
			StartBlocking(Handler(m_dialog.Script, "Option" + option.Id, option), AfterOption);
			return true;
		}

		/// <summary>A name the player typed: a thing of the room whenever it has one, else an item in the bar ("I.Name" for the item alone).</summary>
		public QuestClickable FindClickable(string name)
		{
			bool item = name.StartsWith("I.", StringComparison.OrdinalIgnoreCase);
			if (item) name = name.Substring(2);
			List<QuestClickable> found = item ? new List<QuestClickable>() : RoomClickables().Where(c => string.Equals(c.ScriptName, name, StringComparison.OrdinalIgnoreCase)).ToList();
			if (found.Count == 0) found = m_items.Values.Where(i => i.Owned && string.Equals(i.ScriptName, name, StringComparison.OrdinalIgnoreCase)).Cast<QuestClickable>().ToList();
			return found.FirstOrDefault(c => c.ClickableNow) ?? found.FirstOrDefault();
		}

		/// <summary>A GUI shown now that takes clicks, by name: while a menu is open, only the front one.</summary>
		public Gui FindGui(string name) => m_guis.TryGetValue(name, out Gui gui) && gui.Visible && (FocusedGui ?? gui) == gui ? gui : null;

		public Vector2? FindPlace(string name)
		{
			if (m_room.Regions.TryGetValue(name, out Region region)) return region.Center;
			if (m_room.Points.TryGetValue(name, out Vector2 point)) return point;
			QuestClickable c = FindClickable(name);
			return c?.Position;
		}
		#endregion

		#region Engine
		IEnumerable<QuestClickable> RoomClickables() => m_room.Clickables.Concat(m_characters.Values.Where(c => c.RoomName == m_room.ScriptName));
		static string ClickableKey(QuestClickable c) => c.ClickableType + ":" + c.ScriptName;
		string SlotPath(int slot) => Path.Combine(SaveFolder, $"slot{slot}.json");
		static string SettingsPath => Path.Combine(SaveFolder, "settings.json");

		static MethodInfo Method(object script, string name) =>
			script?.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);

		/// <summary>Calls a script's method by name, if it has one, with as many of the arguments as it takes.</summary>
		public static object Invoke(object script, string name, params object[] args)
		{
			MethodInfo method = Method(script, name);
			return method?.Invoke(script, args.Take(method.GetParameters().Length).ToArray());
		}

		static IEnumerator Handler(object script, string name, params object[] args) => Invoke(script, name, args) as IEnumerator ?? Nothing();
		static IEnumerator Nothing() { yield break; }

		/// <summary>
		/// Runs the first handler that takes the event. One that ends at once or yields Break before
		/// anything else did not take it; ConsumeEvent takes it and ends the chain.
		/// </summary>
		IEnumerator Chain(Action onHandled, params IEnumerator[] handlers)
		{
			foreach (IEnumerator e in handlers)
			{
				if (!e.MoveNext() || e.Current == s_break) continue;
				onHandled?.Invoke();
				if (e.Current == s_consume) yield break;
				yield return e.Current;
				yield return e;
				yield break;
			}
		}

		IEnumerator ClickRoutine(eQuestVerb verb, QuestClickable target)
		{
			bool handled = false;
			yield return Chain(() => handled = true, Handler(m_global, "OnAnyClick"), Handler(m_room.Script, "OnAnyClick"));
			if (handled) yield break;
			if (verb == eQuestVerb.Walk)
			{
				yield return Chain(() => handled = true, Handler(m_global, "OnWalkTo"), Handler(m_room.Script, "OnWalkTo"));
				if (!handled) yield return Walk(GetPlayer(), MousePosition);
			}
			else if (target != null)
				yield return ClickChain(verb, target);
		}

		/// <summary>The room's handler, then the object's own script (for two items, then the held one's, the two swapped), then the global script's Unhandled one.</summary>
		IEnumerator ClickChain(eQuestVerb verb, QuestClickable target)
		{
			IInventory item = GetPlayer().ActiveInventory;
			object own = (target as Character)?.Script ?? (target as Inventory)?.Script;
			bool inventory = target is Inventory;
			string suffix = inventory ? "Inventory" : "", name = target.ClickableType + target.ScriptName;
			object[] ownArgs = inventory ? new object[] { target, item } : new object[] { item };
			switch (verb)
			{
				case eQuestVerb.Look:
					target.LookCount++;
					return Chain(null, Handler(m_room.Script, "OnLookAt" + name, target), Handler(own, "OnLookAt" + suffix, ownArgs), Handler(m_global, "UnhandledLookAt", target));
				case eQuestVerb.Use:
					return Chain(null, Handler(m_room.Script, "OnInteract" + name, target), Handler(own, "OnInteract" + suffix, ownArgs), Handler(m_global, "UnhandledInteract", target));
				default:
					return Chain(null, Handler(m_room.Script, "OnUseInv" + name, target, item), Handler(own, "OnUseInv" + suffix, ownArgs),
						inventory ? Handler((item as Inventory)?.Script, "OnUseInvInventory", item, target) : Nothing(),
						inventory ? Handler(m_global, "UnhandledUseInvInv", item, target) : Handler(m_global, "UnhandledUseInv", target, item));
			}
		}

		void StartBlocking(IEnumerator routine, Action onDone = null)
		{
			m_blocking = new Routine { OnDone = onDone };
			m_blocking.Stack.Push(routine);
			Step(m_blocking);
		}

		void Step(Routine r)
		{
			while (!r.Done)
			{
				if (r.Wait != null)
				{
					if (!r.Wait.Done) return;
					r.Wait = null;
				}
				if (r.Stack.Count == 0) { Finish(r, true); return; }
				IEnumerator top = r.Stack.Peek();
				if (!top.MoveNext()) { r.Stack.Pop(); continue; }
				object current = top.Current;
				if (current == s_break || current == s_consume) r.Stack.Pop();
				else if (current == s_roomChange) Finish(r, false);
				else if (current is Routine wait) r.Wait = wait;
				else if (current is IEnumerator nested) r.Stack.Push(nested);
				else return;
			}
		}

		void Finish(Routine r, bool completed)
		{
			r.Done = true;
			if (r != m_blocking) return;
			m_blocking = null;
			m_skipping = false;
			if (completed) r.OnDone?.Invoke();
		}

		/// <summary>With nothing blocking: a pending room change, then a pending dialog, else UpdateBlocking.</summary>
		void StartNext()
		{
			if (m_pendingRoom != null)
			{
				Room room = m_pendingRoom;
				m_pendingRoom = null;
				StartBlocking(Transition(room));
			}
			else if (m_pendingDialog != null)
			{
				m_previousDialog = m_dialog;
				m_dialog = m_pendingDialog;
				m_pendingDialog = null;
				m_dialogStop = false;
				StartBlocking(Handler(m_dialog.Script, "OnStart"), ShowOptions);
			}
			else if (m_dialog == null)
				StartBlocking(Chain(null, Handler(m_global, "UpdateBlocking"), Handler(m_room.Script, "UpdateBlocking")));
		}

		void ShowOptions()
		{
			m_dialog.TimesShown++;
			Debug.Log($"[{m_dialog.ScriptName}] " + string.Join(" | ", m_dialog.Options.Where(o => !o.Off).Select(o => o.Used ? o.Id + " (used)" : o.Id)));
		}

		void AfterOption()
		{
			if (!m_dialogStop) { ShowOptions(); return; }
			DialogTree tree = m_dialog;
			m_dialog = null;
			StartBlocking(Handler(tree.Script, "OnStop"));
		}

		IEnumerator Transition(Room room)
		{
			Room old = m_room;
			if (old != null)
			{
				yield return Handler(m_global, "OnExitRoom", old, room);
				yield return Handler(old.Script, "OnExitRoom", old, room);
			}
			Character player = GetPlayer();
			player.LastRoomName = old?.ScriptName;
			player.RoomName = room.ScriptName;
			SetCurrentRoom(room);
			room.VisitCount++;
			Invoke(m_global, "OnEnterRoom");
			Invoke(room.Script, "OnEnterRoom");
			yield return Handler(m_global, "OnEnterRoomAfterFade");
			yield return Handler(room.Script, "OnEnterRoomAfterFade");
		}

		void SetCurrentRoom(Room room)
		{
			foreach (Room r in m_rooms.Values)
				foreach (Prop p in r.Props.Values) p.m_object.activeInHierarchy = r == room;
			m_room = room;
			State.Room = room.ScriptName;
			m_inRegion.Clear();
			Debug.Log($"== {room.ScriptName} ==");
		}

		void UpdateRegions()
		{
			foreach (Region region in m_room?.Regions.Values ?? Enumerable.Empty<Region>())
				foreach (Character c in m_characters.Values.Where(c => c.RoomName == m_room.ScriptName))
				{
					string key = region.ScriptName + ":" + c.ScriptName;
					bool inside = region.Contains(c.Position);
					if (inside == m_inRegion.Contains(key)) continue;
					if (inside) m_inRegion.Add(key); else m_inRegion.Remove(key);
					StartCoroutine(Handler(m_room.Script, (inside ? "OnEnterRegion" : "OnExitRegion") + region.ScriptName, region, c));
				}
		}

		IEnumerator WaitRoutine(float time, bool skippable)
		{
			float end = GameTime + time;
			if (time <= 0 || m_skipping) yield break;
			do yield return null;
			while (GameTime < end && !m_skipping && !(skippable && m_skipLine));
		}

		IEnumerator WaitWhileRoutine(Func<bool> condition)
		{
			while (condition()) yield return null;
		}

		/// <summary>A spoken or displayed line: it lasts by its length, and a skip ends a blocking one early.</summary>
		IEnumerator LineRoutine(string line, Character speaker, bool background)
		{
			if (m_skipping && !background) yield break;
			Debug.Log(line);
			if (speaker != null) speaker.m_talking++;
			float end = GameTime + 1 + line.Length * 0.04f;
			do yield return null;
			while (GameTime < end && (background || !(m_skipping || m_skipLine)));
			if (GameTime < end && !m_skipping) Debug.Log("(skipped)");
			if (speaker != null) speaker.m_talking--;
		}

		/// <summary>
		/// Moves straight toward the target, with no pathfinding, at the shared WalkSpeed, and
		/// jumps there when a cutscene is skipped; PowerQuest walks each character at its own speed
		/// around the walkable area.
		/// </summary>
		IEnumerator WalkRoutine(Character character, Vector2 target)
		{
			while (true)
			{
				Vector2 way = target - character.Position;
				float step = WalkSpeed * m_dt;
				if (m_skipping || way.magnitude <= step) { character.SetPosition(target); yield break; }
				character.SetPosition(character.Position + way.normalized * step, way.x < 0 ? eFace.Left : eFace.Right);
				yield return null;
			}
		}
		#endregion

		#region New game, saves
		void NewGame(string roomName, string debugStartFunction)
		{
			BuildWorld();
			Invoke(m_global, "OnGameStart");
			Room room = GetRoom(roomName);
			if (!string.IsNullOrEmpty(debugStartFunction)) Invoke(room.Script, debugStartFunction);
			m_pendingRoom = room;
		}

		static IEnumerable<string> Names(string list, Type type) =>
			s_game.GetType("PowerScript." + list).GetProperties(BindingFlags.Public | BindingFlags.Static)
				.Where(p => p.PropertyType == type && p.Name != "Current" && p.Name != "Previous" && p.Name != "Active" && p.Name != "Plr").Select(p => p.Name);

		object NewScript(string typeName)
		{
			Type type = s_game.GetType(typeName);
			if (type == null) return null;
			return m_scripts[type] = Activator.CreateInstance(type, true);
		}

		static IEnumerable<string> HandlerNames(object script, string pattern) =>
			script == null ? Enumerable.Empty<string>() : script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.OrderBy(m => m.MetadataToken).Select(m => Regex.Match(m.Name, pattern)).Where(m => m.Success).Select(m => m.Groups[1].Value);

		/// <summary>Builds every object as a new game has it: the data file first, then what the scripts' handlers name.</summary>
		void BuildWorld()
		{
			Physics2D.Colliders.Clear();
			m_blocking = null;
			m_background.Clear();
			m_dialog = m_previousDialog = m_pendingDialog = null;
			m_pendingRoom = null;
			m_pendingRestore = 0;
			m_pendingRestart = null;
			m_room = null;
			MouseOver = m_clicked = null;
			State = new GameState();
			m_scripts = new Dictionary<Type, object>();
			m_global = NewScript("GlobalScript");
			m_rooms = new Dictionary<string, Room>(StringComparer.OrdinalIgnoreCase);
			foreach (string name in Names("R", typeof(IRoom)))
			{
				Room room = m_rooms[name] = new Room { ScriptName = name, Script = NewScript("Room" + name) };
				GameData.RoomData data = m_data.Rooms.GetValueOrDefault(name);
				foreach (var (n, o) in data?.Props ?? new Dictionary<string, GameData.ObjectData>())
				{
					Prop prop = room.GetProp(n);
					SetUp(prop, o);
					prop.m_visible = o.Visible;
					if (o.Light != null) prop.m_object.GetComponent<Light>().enabled = o.Light.Value;
					if (o.Collider == null) continue;
					BoxCollider2D collider = prop.m_object.GetComponent<BoxCollider2D>();
					collider.position = prop.Position;
					collider.size = new Vector2(o.Collider.Size[0], o.Collider.Size[1]);
					collider.enabled = o.Collider.Enabled;
					prop.m_object.layer = o.Collider.Layer;
					prop.m_object.tag = o.Collider.Tag;
				}
				foreach (var (n, o) in data?.Hotspots ?? new Dictionary<string, GameData.ObjectData>()) SetUp(room.GetHotspot(n), o);
				foreach (var (n, p) in data?.Points ?? new Dictionary<string, float[]>()) room.Points[n] = new Vector2(p[0], p[1]);
				foreach (var (n, r) in data?.Regions ?? new Dictionary<string, float[]>())
				{
					Region region = room.GetRegion(n);
					(region.X, region.Y, region.W, region.H) = (r[0], r[1], r[2], r[3]);
				}
				foreach (Match m in HandlerNames(room.Script, @"^On(?:Interact|LookAt|UseInv)((?:Hotspot|Prop)\w+)$").Select(h => Regex.Match(h, "(Hotspot|Prop)(.*)")))
					if (m.Groups[1].Value == "Prop") room.GetProp(m.Groups[2].Value); else room.GetHotspot(m.Groups[2].Value);
				foreach (string region in HandlerNames(room.Script, @"^On(?:Enter|Exit)Region(\w+)$")) room.GetRegion(region);
			}
			m_characters = Names("C", typeof(ICharacter)).ToDictionary(n => n, n => new Character { ScriptName = n, Script = NewScript("Character" + n), RoomName = m_data.Characters.GetValueOrDefault(n) }, StringComparer.OrdinalIgnoreCase);
			m_items = Names("I", typeof(IInventory)).ToDictionary(n => n, n => new Inventory { ScriptName = n, Script = NewScript("Inventory" + n) }, StringComparer.OrdinalIgnoreCase);
			m_dialogs = new Dictionary<string, DialogTree>(StringComparer.OrdinalIgnoreCase);
			foreach (string name in Names("D", typeof(IDialogTree)))
			{
				DialogTree tree = m_dialogs[name] = new DialogTree { ScriptName = name, Script = NewScript("Dialog" + name) };
				if (tree.Script is QuestDialogScript script) script.m_tree = tree;
				// Options come only from the script's Option methods, the numbered ones in order
				// and Bye last, and they have no text, so ShowOptions lists their ids; in
				// PowerQuest options are set up in the editor with the text shown to the player.
				tree.Options.AddRange(HandlerNames(tree.Script, @"^Option(\d+|Bye)$").OrderBy(id => id == "Bye" ? int.MaxValue : int.Parse(id)).Select(id => new DialogOption { Id = id }));
			}
			m_guis = new Dictionary<string, Gui>(StringComparer.OrdinalIgnoreCase);
			foreach (string name in Names("G", typeof(IGui)))
			{
				Gui gui = m_guis[name] = new Gui { ScriptName = name, Script = NewScript("Gui" + name), Modal = m_data.ModalGuis.Contains(name), m_visible = m_data.ShownGuis.Contains(name) };
				if (gui.Script is QuestGuiScript script) script.m_gui = gui;
				foreach (string control in HandlerNames(gui.Script, @"^On(?:Click|Drag)(\w+)$")) gui.GetControl(control);
			}
		}

		static void SetUp(QuestClickable c, GameData.ObjectData data)
		{
			c.m_clickable = data.Clickable;
			if (data.Position == null) return;
			(c.X, c.Y, c.HasPosition) = (data.Position[0], data.Position[1], true);
		}

		/// <summary>Every object whose plain fields a save keeps, by a key that finds it again in a new game.</summary>
		IEnumerable<KeyValuePair<string, object>> StateObjects()
		{
			KeyValuePair<string, object> Pair(string key, object o) => new KeyValuePair<string, object>(key, o);
			foreach (Room room in m_rooms.Values)
			{
				yield return Pair("Room:" + room.ScriptName, room);
				foreach (Prop prop in room.Props.Values)
				{
					yield return Pair($"Prop:{room.ScriptName}:{prop.ScriptName}", prop);
					foreach (Component component in prop.m_object.Components.Where(c => !(c is Transform)))
						yield return Pair($"Component:{room.ScriptName}:{prop.ScriptName}:{component.GetType().FullName}", component);
				}
				foreach (Hotspot hotspot in room.Hotspots.Values) yield return Pair($"Hotspot:{room.ScriptName}:{hotspot.ScriptName}", hotspot);
			}
			foreach (Character c in m_characters.Values) yield return Pair("Character:" + c.ScriptName, c);
			foreach (Inventory i in m_items.Values) yield return Pair("Inventory:" + i.ScriptName, i);
			foreach (DialogTree d in m_dialogs.Values)
			{
				yield return Pair("Dialog:" + d.ScriptName, d);
				foreach (DialogOption o in d.Options) yield return Pair($"Option:{d.ScriptName}:{o.Id}", o);
			}
			foreach (Gui g in m_guis.Values)
			{
				yield return Pair("Gui:" + g.ScriptName, g);
				foreach (GuiControl c in g.Controls) yield return Pair($"Control:{g.ScriptName}:{c.ScriptName}", c);
			}
			foreach (var (type, script) in m_scripts) yield return Pair("Script:" + type.Name, script);
		}

		object Resolve(string key)
		{
			string[] k = key.Split(':');
			switch (k[0])
			{
				case "Room": return GetRoom(k[1]);
				case "Prop": return GetRoom(k[1]).GetProp(k[2]);
				case "Component": return GetRoom(k[1]).GetProp(k[2]).m_object.GetComponent(s_game.GetType(k[3]));
				case "Hotspot": return GetRoom(k[1]).GetHotspot(k[2]);
				case "Character": return GetCharacter(k[1]);
				case "Inventory": return GetInventory(k[1]);
				case "Dialog": return GetDialogTree(k[1]);
				case "Option": return GetDialogTree(k[1]).GetOption(k[2]);
				case "Gui": return GetGui(k[1]);
				case "Control": return GetGui(k[1]).GetControl(k[2]);
				default: return m_scripts.FirstOrDefault(s => s.Key.Name == k[1]).Value;
			}
		}

		/// <summary>The plain fields of an object; of a script, only those its own class declares.</summary>
		static IEnumerable<FieldInfo> StateFields(object o)
		{
			for (Type t = o.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string))) yield return f;
				if (o is QuestScript) yield break;
			}
		}

		void Restore()
		{
			int slot = m_pendingRestore;
			SaveFile file = JsonSerializer.Deserialize<SaveFile>(File.ReadAllText(SlotPath(slot)), s_json);
			BuildWorld();
			State = file.State;
			foreach (var (key, fields) in file.Objects)
			{
				object o = Resolve(key);
				foreach (FieldInfo f in StateFields(o))
					if (fields.TryGetValue(f.Name, out string value))
						f.SetValue(o, value == null ? null : f.FieldType.IsEnum ? Enum.Parse(f.FieldType, value) : Convert.ChangeType(value, f.FieldType, CultureInfo.InvariantCulture));
			}
			Debug.Log($"(restored slot {slot}: {file.Description})");
			SetCurrentRoom(GetRoom(State.Room));
			// Always passes 0 as the version, while PowerQuest passes the version the save was
			// written with.
			Invoke(m_global, "OnPostRestore", 0);
		}
		#endregion
	}
}
