// Stand-in for the PowerQuest framework: the game objects (rooms, props, hotspots, regions, characters,
// inventory, dialog trees, GUIs, settings). Their plain fields are the state that saves keep.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using UnityEngine;

namespace PowerTools.Quest
{
	/// <summary>What a prop, hotspot, character or inventory item shares as a thing to click.</summary>
	public abstract class QuestClickable : IQuestClickable
	{
		public string ScriptName { get; set; }
		public bool m_clickable = true;
		public float X, Y;
		/// <summary>False where the data gives no position: walking to it then stays put.</summary>
		public bool HasPosition;
		public int LookCount { get; set; }
		public abstract eQuestClickableType ClickableType { get; }
		public bool Clickable { get => m_clickable; set => m_clickable = value; }
		public virtual bool ClickableNow => m_clickable;
		public Vector2 Position => new Vector2(X, Y);
		protected static PowerQuest E => PowerQuest.Get;
	}

	public class Room : IRoom
	{
		public string ScriptName { get; set; }
		public int VisitCount;
		/// <summary>Name of a method of the room's script to run when a debug restart starts here.</summary>
		public string m_debugStartFunction;
		public object Script;
		internal readonly Dictionary<string, Prop> Props = new Dictionary<string, Prop>(StringComparer.OrdinalIgnoreCase);
		internal readonly Dictionary<string, Hotspot> Hotspots = new Dictionary<string, Hotspot>(StringComparer.OrdinalIgnoreCase);
		internal readonly Dictionary<string, Region> Regions = new Dictionary<string, Region>(StringComparer.OrdinalIgnoreCase);
		internal readonly Dictionary<string, Vector2> Points = new Dictionary<string, Vector2>(StringComparer.OrdinalIgnoreCase);

		public bool FirstTimeVisited => VisitCount <= 1;
		public Room Instance => this;
		public bool Current => PowerQuest.Get.GetCurrentRoom() == this;

		public Prop GetProp(string name)
		{
			if (!Props.TryGetValue(name, out Prop prop))
				Props[name] = prop = new Prop(this, name);
			return prop;
		}
		public Hotspot GetHotspot(string name) => Hotspots.TryGetValue(name, out Hotspot h) ? h : Hotspots[name] = new Hotspot { ScriptName = name };
		public Region GetRegion(string name) => Regions.TryGetValue(name, out Region r) ? r : Regions[name] = new Region { ScriptName = name };
		public Vector2 GetPoint(string name) => Points.TryGetValue(name, out Vector2 p) ? p : Vector2.zero;
		public IEnumerable<QuestClickable> Clickables => Hotspots.Values.Cast<QuestClickable>().Concat(Props.Values);
	}

	public class Prop : QuestClickable, IProp
	{
		readonly Room m_room;
		internal readonly GameObject m_object;
		public bool m_visible = true;
		public string m_animation;
		public float m_alpha = 1;

		public Prop(Room room, string name)
		{
			m_room = room;
			ScriptName = name;
			m_object = new GameObject(name) { activeInHierarchy = room.Current };
		}

		public override eQuestClickableType ClickableType => eQuestClickableType.Prop;
		public override bool ClickableNow => m_clickable && m_visible;
		/// <summary>The prop's object in the scene, holding its components.</summary>
		public Component Instance => m_object.transform;
		public bool Visible
		{
			get => m_visible;
			set { if (m_visible != value && m_room.Current) Debug.Log($"* {ScriptName}: {(value ? "shown" : "hidden")}"); m_visible = value; }
		}
		public string Animation
		{
			get => m_animation;
			set { if (m_animation != value && m_room.Current) Debug.Log($"* {ScriptName}: {value}"); m_animation = value; }
		}
		public void Show(bool clickable = true) { Visible = true; Clickable = clickable; }
		public void Hide() => Visible = false;
		public void SetPosition(float x, float y) { X = x; Y = y; }
		public Coroutine PlayAnimation(string animName)
		{
			if (m_room.Current) Debug.Log($"* {ScriptName} plays {animName}");
			// Waits a fixed second whatever the clip, while PowerQuest waits until the prop's
			// animation has played through.
			return E.Wait(1);
		}
		/// <summary>
		/// Sets the alpha to end at once and then only waits out the duration, ignoring start and
		/// curve, whereas PowerQuest fades the prop from start to end along the curve.
		/// </summary>
		public Coroutine Fade(float start, float end, float duration, eEaseCurve curve = eEaseCurve.None)
		{
			m_alpha = end;
			return E.Wait(duration);
		}
		/// <summary>
		/// Sets the alpha to end at once, with no fade, unlike PowerQuest, which fades in the
		/// background.
		/// </summary>
		public void FadeBG(float start, float end, float duration, eEaseCurve curve = eEaseCurve.None) => m_alpha = end;
	}

	public class Hotspot : QuestClickable, IHotspot
	{
		public override eQuestClickableType ClickableType => eQuestClickableType.Hotspot;
		public Vector2 WalkToPoint => Position;
	}

	/// <summary>A rectangle of the room; characters standing in it fire its enter and exit handlers.</summary>
	public class Region : IRegion
	{
		public string ScriptName { get; set; }
		public float X, Y, W, H;
		public bool Contains(Vector2 p) => p.x >= X && p.x <= X + W && p.y >= Y && p.y <= Y + H;
		public Vector2 Center => new Vector2(X + W / 2, Y + H / 2);
	}

	public class Inventory : QuestClickable, IInventory
	{
		public string m_animGui, m_animCursor, m_animCursorInactive;
		public object Script;
		public override eQuestClickableType ClickableType => eQuestClickableType.Inventory;
		public override bool ClickableNow => m_clickable && Owned && E.GetGui("InventoryBar").Visible;
		public bool Owned
		{
			get => E.GetPlayer().HasInventory(this);
			set { if (value) E.GetPlayer().AddInventory(this); else E.GetPlayer().RemoveInventory(this); }
		}
		public string AnimGui { get => m_animGui; set { if (m_animGui != value) Debug.Log($"* {ScriptName}: {value}"); m_animGui = value; } }
		public string AnimCursor { get => m_animCursor; set => m_animCursor = value; }
		public string AnimCursorInactive { get => m_animCursorInactive; set => m_animCursorInactive = value; }
	}

	public class Character : QuestClickable, ICharacter
	{
		public string RoomName, LastRoomName;
		public bool m_visible = true;
		public eFace Facing = eFace.Down;
		public string AnimIdle { get; set; } = "Idle";
		public string AnimTalk { get; set; } = "Talk";
		public string AnimMouth { get; set; }
		public string Animation;
		public object Script;
		[NonSerialized] internal int m_talking;

		public override eQuestClickableType ClickableType => eQuestClickableType.Character;
		public override bool ClickableNow => m_clickable && m_visible && RoomName == E.GetCurrentRoom().ScriptName;
		public bool Visible { get => m_visible; set => m_visible = value; }
		public bool Talking => m_talking > 0;
		public IRoom LastRoom => LastRoomName == null ? null : E.GetRoom(LastRoomName);
		public bool IsPlayer => E.GetPlayer() == this;

		public IInventory ActiveInventory
		{
			get => E.State.Active == null ? null : E.GetInventory(E.State.Active);
			set
			{
				string name = value?.ScriptName;
				if (name != E.State.Active) Debug.Log(name == null ? "(hands free)" : $"(holding {name})");
				E.State.Active = name;
			}
		}
		public bool HasActiveInventory => ActiveInventory != null;
		public bool HasInventory(IInventory item) => E.State.Inventory.Contains(item.ScriptName);
		public bool GetEverHadInventory(IInventory item) => E.State.EverHad.Contains(item.ScriptName);
		/// <summary>
		/// Ignores quantity and skips an item that is already held, so the player holds at most one
		/// of each; PowerQuest keeps a count for each item.
		/// </summary>
		public void AddInventory(IInventory item, float quantity = 1)
		{
			if (HasInventory(item)) return;
			E.State.Inventory.Add(item.ScriptName);
			E.State.EverHad.Add(item.ScriptName);
			Debug.Log($"+ {item.ScriptName}");
		}
		public void RemoveInventory(IInventory item, float quantity = 1)
		{
			if (!E.State.Inventory.Remove(item.ScriptName)) return;
			if (E.State.Active == item.ScriptName) ActiveInventory = null;
			Debug.Log($"- {item.ScriptName}");
		}

		/// <summary>
		/// The id is ignored here, while PowerQuest uses it to identify the line for its
		/// translation and voice files.
		/// </summary>
		public Coroutine Say(string text, int id = -1) => E.Say(this, text, false);
		public Coroutine SayBG(string text, int id = -1) => E.Say(this, text, true);
		/// <summary>
		/// Ignores anywhere and walks in a straight line, while PowerQuest finds a path through the
		/// room's walkable area unless anywhere is set.
		/// </summary>
		public Coroutine WalkTo(float x, float y, bool anywhere = false) => E.Walk(this, new Vector2(x, y));
		public Coroutine WalkTo(Vector2 pos, bool anywhere = false) => E.Walk(this, pos);
		public Coroutine WalkTo(IQuestClickable clickable, bool anywhere = false)
		{
			QuestClickable target = clickable as QuestClickable;
			return target != null && target.HasPosition ? E.Walk(this, target.Position) : E.Wait(0);
		}
		public Coroutine Face(IQuestClickable clickable, bool instant = false)
		{
			QuestClickable target = clickable as QuestClickable;
			// Ignores instant and only ever picks left or right by the target's x, while
			// PowerQuest can also turn a character up or down toward its target.
			if (target != null && target.HasPosition) Facing = target.X < X ? eFace.Left : eFace.Right;
			return E.Wait(0);
		}
		public Coroutine FaceLeft(bool instant = false) => FaceTo(eFace.Left);
		public Coroutine FaceRight(bool instant = false) => FaceTo(eFace.Right);
		public Coroutine FaceUp(bool instant = false) => FaceTo(eFace.Up);
		public Coroutine FaceAway(bool instant = false) => FaceTo(eFace.Up);
		Coroutine FaceTo(eFace face) { Facing = face; return E.Wait(0); }
		public void SetPosition(Vector2 pos, eFace face = eFace.None)
		{
			X = pos.x; Y = pos.y;
			if (face != eFace.None) Facing = face;
		}
		/// <summary>
		/// These are empty here, so a line's text is never moved, while in PowerQuest they set
		/// where the character's speech text appears.
		/// </summary>
		public void SetTextPosition(float x, float y) { }
		public void SetTextPosition(Vector2 pos) { }
		public void ResetTextPosition() { }
		/// <summary>
		/// Waits a fixed half second whatever the clip, while PowerQuest waits until the
		/// character's animation ends.
		/// </summary>
		public Coroutine PlayAnimation(string animName) => E.Wait(0.5f);
		public void PlayAnimationBG(string animName, bool pauseAtEnd = false) => Animation = animName;
		public void StopAnimation() => Animation = null;
		public void Show() => Visible = true;
		public void Hide() => Visible = false;
		public void ChangeRoom(IRoom room)
		{
			if (IsPlayer) E.ChangeRoom(room);
			else RoomName = room.ScriptName;
		}
	}

	public class DialogOption : IDialogOption
	{
		public string Id;
		public bool Used { get; set; }
		public bool Off;
		public void OffForever() => Off = true;
	}

	public class DialogTree : IDialogTree
	{
		public string ScriptName { get; set; }
		public int TimesShown;
		public object Script;
		internal readonly List<DialogOption> Options = new List<DialogOption>();
		public DialogOption GetOption(string id) => Options.FirstOrDefault(o => string.Equals(o.Id, id, StringComparison.OrdinalIgnoreCase));
		public void Start() => PowerQuest.Get.StartDialog(this);
	}

	public class GuiControl : IGuiControl
	{
		readonly Gui m_gui;
		public string ScriptName { get; set; }
		public string m_text;
		public float m_ratio = -1;
		public bool m_visible = true, m_clickable = true;
		public GuiControl(Gui gui, string name) { m_gui = gui; ScriptName = name; }
		public bool Visible { get => m_visible; set { if (m_visible != value) { m_visible = value; m_gui.Changed(this); } } }
		public bool Clickable { get => m_clickable; set { if (m_clickable != value) { m_clickable = value; m_gui.Changed(this); } } }
		public string Text { get => m_text; set { if (m_text != value) { m_text = value; m_gui.Changed(this); } } }
		public float Ratio { get => m_ratio; set { if (m_ratio != value) { m_ratio = value; m_gui.Changed(this); } } }
		public override string ToString() => $"{ScriptName}: {(m_ratio >= 0 ? m_ratio.ToString("0.00") : m_text)}{(m_clickable ? "" : " (off)")}{(m_visible ? "" : " (hidden)")}";
	}

	public class Gui : IGui
	{
		public string ScriptName { get; set; }
		public bool m_visible;
		/// <summary>A modal GUI pauses the game, takes the keyboard focus and lists its controls when shown.</summary>
		public bool Modal;
		public object Script;
		internal readonly List<GuiControl> Controls = new List<GuiControl>();
		internal GuiControl Focus;
		internal int ShownOrder;
		static int s_shownOrder;

		public GuiControl GetControl(string name)
		{
			GuiControl control = Controls.FirstOrDefault(c => string.Equals(c.ScriptName, name, StringComparison.OrdinalIgnoreCase));
			if (control == null) Controls.Add(control = new GuiControl(this, name));
			return control;
		}
		public bool Visible
		{
			get => m_visible;
			set
			{
				if (m_visible == value) return;
				m_visible = value;
				if (value) ShownOrder = ++s_shownOrder;
				if (!value) Debug.Log($"[{ScriptName} hidden]");
				else Debug.Log(Modal ? $"[{ScriptName} shown] " + string.Join(" | ", Controls.Where(c => c.Visible)) : $"[{ScriptName} shown]");
			}
		}
		public bool HasFocus => PowerQuest.Get.FocusedGui == this;
		public void Show()
		{
			if (m_visible) return;
			PowerQuest.Invoke(Script, "OnShow");
			Visible = true;
		}
		public void Hide() => Visible = false;
		internal void Changed(GuiControl control) { if (m_visible && Modal) Debug.Log($"[{ScriptName}] {control}"); }
	}

	public class LanguageData
	{
		public string m_code, m_description;
	}

	public class QuestSettings
	{
		public enum eDialogDisplay { TextAndSpeech, TextOnly, SpeechOnly }
		public float Volume = 1;
		public eDialogDisplay DialogDisplay = eDialogDisplay.TextAndSpeech;
		public bool AutoAdvance = true;
		public CursorLockMode LockCursor = CursorLockMode.None;
		public int LanguageId;

		public LanguageData[] GetLanguages() => PowerQuest.Get.Languages;
		[JsonIgnore] public LanguageData LanguageData => GetLanguages()[LanguageId];
		[JsonIgnore]
		public string Language
		{
			get => LanguageData.m_code;
			set => LanguageId = Math.Max(0, Array.FindIndex(GetLanguages(), l => l.m_code == value));
		}
	}
}
