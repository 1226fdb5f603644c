/*
 * Scripts the stable. The first entry plays a scene that opens the stall, reveals the hooves and
 * skull props, sets the global MustInformOfHorse flag and sends the player to the cave. Later
 * visits only start the music. The hooves and skull then serve as pickups that hide themselves and
 * add the matching inventory item, while the other props give look and use lines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using PowerScript;
using PowerTools;
using PowerTools.Quest;
using PowerTools.QuestGui;

public class RoomStable : RoomScript<RoomStable>
{

	void OnEnterRoom()
	{
		// Every entry places Servo at the Enter point facing left, whatever the previous room.
		C.Servo.SetPosition(Point("Enter"), eFace.Left);
	}

	private System.Collections.IEnumerator OnInteractHotspotYard(IHotspot hotspot)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return E.ChangeRoom(R.Yard);
		yield return E.Break;
	}

	/// <summary>
	/// Interacting with the door does nothing beyond ending the event.
	/// </summary>
	private System.Collections.IEnumerator OnInteractPropDoor(IProp prop)
	{
		yield return E.Break;
	}

	/// <summary>
	/// Music starts on every entry. The scene below is gated by FirstTimeVisited, so it runs only
	/// on the first visit.
	/// </summary>
	IEnumerator OnEnterRoomAfterFade()
	{
		SystemAudio.PlayMusicSynced("stable", 1f);
		if (FirstTimeVisited)
		{
			yield return E.WaitSkip(0.5f);
			yield return C.Servo.Say("Horsey, I'm here!", 195);
			yield return E.WaitSkip(1.5f);
			yield return C.Servo.Say("PowerHooves? Are you sleeping?", 196);
			yield return E.WaitSkip(1f);
			yield return C.Servo.WalkTo(Prop("Door"));
			yield return E.WaitSkip(0.5f);
			SystemAudio.Play("stabledoor");
			yield return C.Servo.PlayAnimation("ReachMid");
			// The door animation switches and Hooves and Skull appear together as the stall opens.
			// These props stay shown until they are picked up.
			Prop("Door").Animation = "door2";
			Prop("Hooves").Show();
			Prop("Skull").Show();
			yield return E.WaitSkip(1.5f);
			yield return C.Servo.Say("Uhhhh.", 197);
			yield return C.Servo.Say("I need to tell the master.", 198);
			// The flag is set before the room change, so it is already true when the cave loads.
			Globals.MustInformOfHorse = true;
			yield return E.ChangeRoom(R.Cave);
		}

		yield return E.Break;
	}

	private System.Collections.IEnumerator OnLookAtPropSkull(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("You're less fearsome now.", 199);
		yield return C.Servo.Say("You can't bite me anymore, can you.", 200);
		yield return E.Break;
	}

	private System.Collections.IEnumerator OnLookAtPropTools(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("The tools I used to scoop PowerHooves' feces.", 201);
		yield return C.Servo.Say("Boy, that horse loved to defecate.", 202);
		yield return E.Break;
	}

	private System.Collections.IEnumerator OnInteractPropTools(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("Luckily my days of scooping horse feces seem to be behind me.", 203);
		yield return E.Break;
	}

	private System.Collections.IEnumerator OnLookAtPropSaddle(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("I hated putting that saddle on PowerHooves.", 204);
		yield return C.Servo.Say("Not only did he try to kick me in the face, I was too short to do it properly.", 205);
		yield return C.Servo.Say("And the master would always scold me for that.", 206);
		yield return E.Break;
	}

	private System.Collections.IEnumerator OnInteractPropSaddle(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("I don't need it, luckily.", 207);
		yield return E.Break;
	}

	private System.Collections.IEnumerator OnLookAtPropHooves(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("You can't kick me in the face anymore!", 208);
		yield return E.Break;
	}

	/// <summary>
	/// Hiding the prop after adding the item means the hooves can be taken only once. The skull
	/// handler below works the same way.
	/// </summary>
	private System.Collections.IEnumerator OnInteractPropHooves(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("Can't let this go to waste.", 209);
		SystemAudio.Play("pickup");
		yield return C.Servo.PlayAnimation("ReachMid");
		Prop("Hooves").Hide();
		C.Servo.AddInventory(I.Hooves, 1f);
		yield return E.Break;
	}

	private System.Collections.IEnumerator OnInteractPropSkull(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("I'll find a good use for you.", 210);
		SystemAudio.Play("pickup");
		yield return C.Servo.PlayAnimation("ReachMid");
		C.Servo.AddInventory(I.Skull, 1f);
		Prop("Skull").Hide();
		yield return E.Break;
	}

	private System.Collections.IEnumerator OnLookAtPropWheelbarrow(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("Oh, how many times I brought hay on this.", 211);
		yield return C.Servo.Say("Then it broke - and with it, my back too.", 212);
		yield return E.Break;
	}

	private System.Collections.IEnumerator OnInteractPropWheelbarrow(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("It's unusable.", 213);
		yield return E.Break;
	}

	/// <summary>
	/// Looking at or using items on the yard exit only yields E.ConsumeEvent, with no other steps.
	/// </summary>
	private System.Collections.IEnumerator OnLookAtHotspotYard(IHotspot hotspot)
	{
		yield return E.ConsumeEvent;
	}

	private System.Collections.IEnumerator OnUseInvHotspotYard(IHotspot hotspot, IInventory item)
	{
		yield return E.ConsumeEvent;
	}
}
