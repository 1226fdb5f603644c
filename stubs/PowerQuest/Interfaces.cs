// Stand-in for the PowerQuest adventure framework: the interfaces, enums and script base classes the
// game's scripts call, with only the members they use. Not PowerQuest itself.
using System;
using System.Collections;
using UnityEngine;

namespace PowerTools.QuestGui { }

namespace PowerTools
{
	public class Singleton<T> where T : class
	{
		public static T Get { get; protected set; }
	}

	public static class Systems
	{
		public static Quest.TimeSystem Time => Quest.PowerQuest.Get.Time;
	}
}

namespace PowerTools.Quest
{
	public enum eQuestClickableType { None, Gui, Hotspot, Prop, Character, Inventory }
	public enum eQuestVerb { None, Walk, Use, Look, Inventory }
	public enum eFace { None, Left, Right, Down, Up }
	public enum eEaseCurve { None, InOutSmooth }
	public enum eGuiNav { Ok, Cancel, Up, Down, Left, Right }

	public interface IQuestClickable
	{
		eQuestClickableType ClickableType { get; }
		string ScriptName { get; }
	}

	public interface IRoom
	{
		string ScriptName { get; }
		bool FirstTimeVisited { get; }
		Room Instance { get; }
	}

	public interface IHotspot : IQuestClickable
	{
		bool Clickable { get; set; }
		Vector2 WalkToPoint { get; }
	}

	public interface IProp : IQuestClickable
	{
		bool Visible { get; set; }
		bool Clickable { get; set; }
		string Animation { get; set; }
		int LookCount { get; }
		Component Instance { get; }
		void Show(bool clickable = true);
		void Hide();
		void SetPosition(float x, float y);
		Coroutine PlayAnimation(string animName);
		Coroutine Fade(float start, float end, float duration, eEaseCurve curve = eEaseCurve.None);
		void FadeBG(float start, float end, float duration, eEaseCurve curve = eEaseCurve.None);
	}

	public interface IRegion { string ScriptName { get; } }

	public interface ICharacter : IQuestClickable
	{
		bool Visible { get; set; }
		bool Clickable { get; set; }
		bool Talking { get; }
		string AnimIdle { get; set; }
		string AnimTalk { get; set; }
		string AnimMouth { get; set; }
		IRoom LastRoom { get; }
		IInventory ActiveInventory { get; set; }
		bool HasActiveInventory { get; }
		Coroutine Say(string text, int id = -1);
		Coroutine SayBG(string text, int id = -1);
		Coroutine WalkTo(float x, float y, bool anywhere = false);
		Coroutine WalkTo(Vector2 pos, bool anywhere = false);
		Coroutine WalkTo(IQuestClickable clickable, bool anywhere = false);
		Coroutine Face(IQuestClickable clickable, bool instant = false);
		Coroutine FaceLeft(bool instant = false);
		Coroutine FaceRight(bool instant = false);
		Coroutine FaceUp(bool instant = false);
		Coroutine FaceAway(bool instant = false);
		void SetPosition(Vector2 pos, eFace face = eFace.None);
		void SetTextPosition(float x, float y);
		void SetTextPosition(Vector2 pos);
		void ResetTextPosition();
		Coroutine PlayAnimation(string animName);
		void PlayAnimationBG(string animName, bool pauseAtEnd = false);
		void StopAnimation();
		void Show();
		void Hide();
		void ChangeRoom(IRoom room);
		void AddInventory(IInventory item, float quantity = 1);
		void RemoveInventory(IInventory item, float quantity = 1);
		bool HasInventory(IInventory item);
		bool GetEverHadInventory(IInventory item);
	}

	public interface IInventory : IQuestClickable
	{
		bool Owned { get; set; }
		string AnimGui { get; set; }
		string AnimCursor { get; set; }
		string AnimCursorInactive { get; set; }
	}

	public interface IDialogOption
	{
		bool Used { get; set; }
		void OffForever();
	}

	public interface IDialogTree { void Start(); }

	public interface IGui
	{
		string ScriptName { get; }
		bool Visible { get; set; }
		bool HasFocus { get; }
		void Show();
		void Hide();
	}

	public interface IGuiControl { string ScriptName { get; } }

	[AttributeUsage(AttributeTargets.All)]
	public class QuestAutoCompletableAttribute : Attribute { }

	public static class QuestUtils { }

	public static class AngleUtils
	{
		/// <summary>Direction angle in degrees, 0 to 360, counter-clockwise from the right.</summary>
		public static float GetDirectionAngle(this Vector2 dir)
		{
			float angle = (float)(Math.Atan2(dir.y, dir.x) * 180 / Math.PI);
			return angle < 0 ? angle + 360 : angle;
		}
	}

	/// <summary>Base of every game script: the engine and the current room's objects by name.</summary>
	public class QuestScript
	{
		public static PowerQuest E => PowerQuest.Get;
		public static GlobalScript Globals => (GlobalScript)E.GetScript(typeof(GlobalScript));
		public static QuestSettings Settings => E.Settings;
		public static QuestCursor Cursor => E.Cursor;
		public static SystemAudio SystemAudio => PowerQuest.SystemAudio;
		public static SystemAudio Audio => PowerQuest.SystemAudio;
		public static QuestCamera Camera => E.Camera;
		public static IProp Prop(string name) => E.GetCurrentRoom().GetProp(name);
		public static IHotspot Hotspot(string name) => E.GetCurrentRoom().GetHotspot(name);
		public static Vector2 Point(string name) => E.GetCurrentRoom().GetPoint(name);
		public static string Loc(string text) => text;
	}

	public class RoomScript<T> : QuestScript
	{
		public static bool FirstTimeVisited => E.GetCurrentRoom().FirstTimeVisited;
	}

	public class CharacterScript<T> : QuestScript { }
	public class InventoryScript<T> : QuestScript { }
	public class GlobalScriptBase<T> : QuestScript { }

	public class DialogTreeScript<T> : QuestDialogScript { }
	public class QuestDialogScript : QuestScript
	{
		internal DialogTree m_tree;
		public bool FirstTimeShown => m_tree.TimesShown == 0;
		public IDialogOption Option(int id) => m_tree.GetOption(id.ToString());
		public void Stop() => E.StopDialog();
	}

	public class GuiScript<T> : QuestGuiScript where T : class
	{
		public static T Script => (T)E.GetScript(typeof(T));
	}
	public class QuestGuiScript : QuestScript
	{
		internal Gui m_gui;
		public GuiControl Label(string name) => m_gui.GetControl(name);
		public GuiControl Button(string name) => m_gui.GetControl(name);
		public GuiControl Slider(string name) => m_gui.GetControl(name);
	}

	public static class SystemText
	{
		/// <summary>
		/// Gives back the text as it is, whatever the language or id, whereas PowerQuest's
		/// SystemText looks up the line's translation for the current language.
		/// </summary>
		public static string Localize(string text, int id = -1) => text;
	}

	/// <summary>A text component, such as the credits' card: setting the text prints it.</summary>
	public class QuestText : MonoBehaviour
	{
		public void SetText(string text) => Debug.Log($"[{gameObject.name}] {text}");
	}

	public class SystemAudio
	{
		/// <summary>
		/// Only logs the cue name here, while PowerQuest's SystemAudio plays the named sound.
		/// </summary>
		public void Play(string sound) => Debug.Log($"* sound: {sound}");
		public void PlayMusic(string music, float fadeTime = 0) => Debug.Log($"* music: {music}");
		/// <summary>
		/// Ignores fadeTime and syncTime and starts the music at once, unlike PowerQuest, which
		/// starts the new track in time with the music already playing.
		/// </summary>
		public void PlayMusicSynced(string music, float fadeTime = 0, float syncTime = 0) => PlayMusic(music);
		public void StopMusic(float fadeTime = 0) => Debug.Log("* music stops");
		public void PlayAmbientSound(string sound, float volume = 1) => Debug.Log($"* ambient: {sound}");
		public void StopAmbientSound(float fadeTime = 0) => Debug.Log("* ambient stops");
	}

	public class QuestCamera
	{
		/// <summary>
		/// Empty here, so the camera never moves, while PowerQuest's camera moves to the given
		/// position over transitionTime.
		/// </summary>
		public void SetPositionOverride(float x, float y, float transitionTime = 0) { }
		public void Shake(float intensity, float duration, float falloff) => Debug.Log("* the camera shakes");
	}

	public class QuestCursor
	{
		bool m_visible = true;
		/// <summary>
		/// Both are fixed at false here, whereas in PowerQuest they follow the cursor's current
		/// state.
		/// </summary>
		public bool NoneCursorActive => false;
		public bool InventoryCursorOverridden => false;
		public bool Visible { get => m_visible; set { if (m_visible != value) Debug.Log(value ? "(cursor shown)" : "(cursor hidden)"); m_visible = value; } }
	}

	public class TimeSystem
	{
		float m_multiplier = 1;
		public float GetDebugTimeMultiplier() => m_multiplier;
		public void SetDebugTimeMultiplier(float value) { m_multiplier = value; Debug.Log($"* time x{value:0.##}"); }
	}
}
