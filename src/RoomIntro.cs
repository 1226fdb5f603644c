/*
 * Plays the opening cutscene: the camera starts offset, then music and a fading backdrop bring in
 * three narrated lines, after which the screen fades out and play moves to the cave room.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using PowerScript;
using PowerTools;
using PowerTools.Quest;
using PowerTools.QuestGui;

public class RoomIntro : RoomScript<RoomIntro>
{
	private System.Collections.IEnumerator OnEnterRoomAfterFade()
	{
		SystemAudio.PlayMusic("intro", 0f);
		yield return E.Wait(0.1f);
		Prop("Blocker").FadeBG(1f, 0f, 1f, eEaseCurve.InOutSmooth);
		// Moves the camera override from the offset set in OnEnterRoom to the origin.
		Camera.SetPositionOverride(0f, 0f, 10f);
		// The three lines are shown through the Narrator GUI. The standard display box is restored
		// before leaving, so later rooms use it again.
		E.DisplayBoxGui = G.Narrator.ScriptName;
		yield return E.WaitSkip(0.5f);
		yield return C.Display("Inside a manor frozen in time, evil has no hurry.", 1);
		yield return E.WaitSkip(0.5f);
		yield return C.Display("A vampire and his servants, suspended in slumber, patiently wait for the right moment to rise again.", 2);
		yield return E.WaitSkip(0.5f);
		yield return C.Display("Two hundred years have passed. And now the resurgence begins.", 3);
		E.DisplayBoxGui = G.DisplayBox.ScriptName;
		SystemAudio.StopMusic(1f);
		yield return Prop("Blocker").Fade(0f, 1f, 1f, eEaseCurve.InOutSmooth);
		yield return E.ChangeRoom(R.Cave);
		yield return E.Break;
	}

	void OnEnterRoom()
	{
		Camera.SetPositionOverride(0f, 40f, 0f);
	}
}
