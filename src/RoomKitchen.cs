/*
 * Scripts the kitchen puzzles around a pump, a firebox and a cooking plate. The hook repairs the
 * pump, which can then fill the teapot and the pot once each, tracked by global flags. The iron
 * lights the fire, and the plate needs the fire before the filled pot can boil or the filled
 * teapot can whistle. The boiling pot then turns hooves into glue. Most state between handlers
 * lives in the visibility of the Fire, Tea, Pot and PotFire props and in whether the plate and
 * firebox hotspots are clickable. Look and use checks read those rather than separate flags.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using PowerScript;
using PowerTools;
using PowerTools.Quest;
using PowerTools.QuestGui;

public class RoomKitchen : RoomScript<RoomKitchen>
{
	/// <summary>
	/// Held on this room script rather than in Globals. It starts true, and only the hook branch
	/// clears it, which unlocks both fill branches.
	/// </summary>
	bool PumpBroken = true;

	/// <summary>
	/// Shared refusal shown whenever the pump is worked or used with a container while it is still
	/// broken.
	/// </summary>
	private System.Collections.IEnumerator NoPump()
	{
		yield return C.Servo.Say("It's missing the piston rod.", 143);
		yield return C.Servo.Say("I'd need some kind of hook to connect the lever to the piston.", 144);
	}

	void OnEnterRoom()
	{
		// The spawn point depends on the previous room: the yard door when coming from the yard,
		// and the hall side for any other previous room.
		if (R.Previous == R.Yard)
			C.Servo.SetPosition(Point("FromYard"), eFace.Right);
		else
			C.Servo.SetPosition(Point("FromHall"), eFace.Down);
	}

	private System.Collections.IEnumerator OnInteractHotspotHall(IHotspot hotspot)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		SystemAudio.Play("door");
		yield return E.ChangeRoom(R.Hall);
		yield return E.Break;
	}

	private System.Collections.IEnumerator OnInteractHotspotYard(IHotspot hotspot)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return E.ChangeRoom(R.Yard);
		yield return E.Break;
	}

	private System.Collections.IEnumerator OnLookAtHotspotPump(IHotspot hotspot)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("It's my only source of water.", 145);
		// The repair hint is added only while PumpBroken holds.
		if (PumpBroken)
		{
			yield return C.Servo.Say("And it's broken.", 146);
			yield return C.Servo.Say("It's missing a hook from the lever to the piston.", 147);
		}
		yield return E.Break;
	}

	private System.Collections.IEnumerator OnInteractHotspotPump(IHotspot hotspot)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		if (PumpBroken)
			yield return E.WaitFor(NoPump, true);
		else
			yield return C.Servo.Say("I need something to fill.", 148);
		yield return E.Break;
	}

	/// <summary>
	/// Each item branch walks and faces on its own, so an unlisted item does nothing but reach the
	/// final break.
	/// </summary>
	private System.Collections.IEnumerator OnUseInvHotspotPump(IHotspot hotspot, IInventory item)
	{
		if (item == I.Teapot)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			// The broken pump is checked before the fill flag. Since filling needs a working pump,
			// the flag can only be true once the hook is in place.
			if (PumpBroken)
				yield return E.WaitFor(NoPump, true);
			else if (Globals.TeaFilled)
				yield return C.Servo.Say("The teapot's already filled with water.", 149);
			else
			{
				// Servo is hidden while the pump prop plays the filling animation, then shown
				// again. The teapot is deselected as the active item but stays in inventory.
				Globals.TeaFilled = true;
				yield return C.Servo.FaceUp(false);
				C.Servo.Hide();
				yield return Prop("Pump").PlayAnimation("pumpingTea");
				C.Servo.Show();
				C.Servo.ActiveInventory = null;
			}
		}
		else if (item == I.Pot)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			if (PumpBroken)
				yield return E.WaitFor(NoPump, true);
			else if (Globals.PotFilled)
				yield return C.Servo.Say("The pot's already filled with water.", 151);
			else
			{
				Globals.PotFilled = true;
				yield return C.Servo.FaceUp(false);
				C.Servo.Hide();
				yield return Prop("Pump").PlayAnimation("pumpingPot");
				C.Servo.Show();
				C.Servo.ActiveInventory = null;
			}

		}
		else if (item == I.Spring)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Servo.Say("Hmm, the spring is too short to reach the piston.", 153);
		}
		else if (item == I.Hook)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			SystemAudio.Play("pickup");
			yield return C.Servo.PlayAnimation("ReachHi");
			// Swaps the pump graphic to its repaired look. PumpBroken is cleared only after the
			// line is spoken, and then the hook leaves inventory.
			Prop("Pump").Animation = "pump2";
			yield return E.WaitSkip(0.25f);
			yield return C.Servo.Say("This should work.", 154);
			PumpBroken = false;
			C.Servo.RemoveInventory(I.Hook, 1f);
		}
		yield return E.Break;
	}

	private System.Collections.IEnumerator OnLookAtPropTea(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("The master loves this teapot.", 155);
		yield return C.Servo.Say("Even if he doesn't drink, he loves the scream it makes when it boils.", 156);
		yield return E.Break;
	}

	/// <summary>
	/// Taking the teapot hides its prop and makes the plate hotspot clickable.
	/// </summary>
	private System.Collections.IEnumerator OnInteractPropTea(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		SystemAudio.Play("pickup");
		yield return C.Servo.PlayAnimation("ReachMid");
		Prop("Tea").Hide();
		Hotspot("Plate").Clickable = true;
		C.Servo.AddInventory(I.Teapot, 1f);
		yield return E.Break;
	}

	private System.Collections.IEnumerator OnLookAtPropPot(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("It's the only utensil I have.", 157);
		yield return C.Servo.Say("I've been eating soup for ages.", 158);
		yield return E.Break;
	}

	private System.Collections.IEnumerator OnInteractPropPot(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		SystemAudio.Play("pickup");
		yield return C.Servo.PlayAnimation("ReachMid");
		Prop("Pot").Hide();
		C.Servo.AddInventory(I.Pot, 1f);
		yield return E.Break;
	}

	private System.Collections.IEnumerator OnLookAtHotspotFirebox(IHotspot hotspot)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("It's a firebox. It heats the metal plate above it.", 159);
		// This extra line appears only while the Fire prop is hidden, that is, before the iron has
		// lit it.
		if (!Prop("Fire").Visible)
			yield return C.Servo.Say("When the fire is burning, of course.", 160);
		yield return E.Break;
	}

	private System.Collections.IEnumerator OnUseInvHotspotFirebox(IHotspot hotspot, IInventory item)
	{
		// The iron lights the fire. The Fire prop becomes visible, which the plate handlers and
		// look text test, and the firebox hotspot is made unclickable so it takes no further
		// items.
		if (item == I.Iron)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Servo.PlayAnimation("ReachMid");
			SystemAudio.PlayAmbientSound("fire", 0.4f);
			Prop("Fire").Show();
			hotspot.Clickable = false;
			yield return C.Servo.Say("The fire is burning now.", 161);
		}
		else if(item==I.Pot || item==I.Teapot)
		{
			// A pot or teapot on the firebox only redirects the player to the plate: there is no
			// walk here, just a turn.
			yield return C.FaceClicked();
			yield return C.Servo.Say("I should use the cooking plate.", 162);
		}

		yield return E.Break;
	}

	private System.Collections.IEnumerator OnLookAtHotspotPlate(IHotspot hotspot)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("It's the metal plate where I cook.", 163);
		if (Prop("Fire").Visible)
			yield return C.Servo.Say("It's hot now.", 164);
		yield return E.Break;
	}

	/// <summary>
	/// A plain interaction on the plate does nothing.
	/// </summary>
	private System.Collections.IEnumerator OnInteractHotspotPlate(IHotspot hotspot)
	{
		yield return E.Break;
	}

	/// <summary>
	/// Both branches test the fire first, so without a fire the water and boiling state are never
	/// reported.
	/// </summary>
	private System.Collections.IEnumerator OnUseInvHotspotPlate(IHotspot hotspot, IInventory item)
	{
		if (item == I.Pot)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			// With fire and water, the pot leaves inventory and reappears as the PotFire prop. The
			// plate stays unclickable while it sits there, and taking PotFire back or making glue
			// re-enables it.
			if (!Prop("Fire").Visible)
				yield return C.Servo.Say("It won't do much without a fire.", 165);
			else if (!Globals.PotFilled)
				yield return C.Servo.Say("It's a bit useless without water.", 166);
			else
			{
				SystemAudio.Play("pickup");
				yield return C.Servo.PlayAnimation("ReachMid");
				C.Servo.RemoveInventory(I.Pot);
				Prop("PotFire").Show();
				hotspot.Clickable = false;
			}
		}
		else if(item==I.Teapot)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			if (!Prop("Fire").Visible)
				yield return C.Servo.Say("It won't do much without a fire.", 165);
			else if(Globals.TeaBoiling)
				yield return C.Servo.Say("It's already boiling.", 167);
			else if (!Globals.TeaFilled)
				yield return C.Servo.Say("It's a bit useless without water.", 168);
			else
			{
				SystemAudio.Play("pickup");
				yield return C.Servo.PlayAnimation("ReachMid");
				// The Tea prop is shown on the plate only for the boil animation and the master's
				// reaction, then hidden again. The teapot item never leaves inventory.
				Prop("Tea").Show();
				yield return E.Wait(1f);
				SystemAudio.Play("tea");
				yield return E.Wait(0.6f);
				yield return Prop("Tea").PlayAnimation("teaBoil");
				// The master's speech text is placed at a fixed position for this one line and
				// reset right after.
				C.Master.SetTextPosition(65f, 19f);
				yield return C.Master.Say("Ah, what a lovely sound.", 48);
				C.Master.ResetTextPosition();
				yield return C.Servo.PlayAnimation("ReachMid");
				Prop("Tea").Hide();
				Globals.TeaBoiling = true;

				// Swaps the teapot's cursor and inventory graphics to mark it as boiled.
				I.Teapot.AnimCursor = "teapotActive2";
				I.Teapot.AnimGui = "teapot2";
				I.Teapot.AnimCursorInactive = "teapotActive2";

				C.Servo.ActiveInventory = null;

			}
		}
		yield return E.Break;
	}

	private System.Collections.IEnumerator OnLookAtPropPotFire(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("The water's boiling.", 169);
		yield return E.Break;
	}

	/// <summary>
	/// Takes the pot back into inventory and frees the plate. PotFilled is not cleared here, so the
	/// pot still counts as filled.
	/// </summary>
	private System.Collections.IEnumerator OnInteractPropPotFire(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("I guess I'll make the plate available for something else.", 170);
		SystemAudio.Play("pickup");
		yield return C.Servo.PlayAnimation("ReachMid");
		Prop("PotFire").Hide();
		Hotspot("Plate").Clickable = true;
		C.Servo.AddInventory(I.Pot, 1f);
		yield return E.Break;
	}

	/// <summary>
	/// The hooves are used up to make glue. PotFire is removed and the plate freed, and Servo walks
	/// to the Pot prop's spot. Glue is added, and the Pot prop is shown there again, so the pot is
	/// not put straight back into inventory.
	/// </summary>
	private System.Collections.IEnumerator OnUseInvPropPotFire(IProp prop, IInventory item)
	{
		if (item == I.Flower)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Servo.Say("This pot is too big for an infusion.", 171);
		}
		else if (item == I.Hooves)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Servo.Say("Let's put this keratin to good use.", 172);
			C.Servo.RemoveInventory(I.Hooves);
			yield return E.FadeOut();
			yield return C.Display("...some time later...");
			yield return E.FadeIn();
			yield return C.Servo.Say("Glue's ready!", 173);

			SystemAudio.Play("pickup");
			yield return C.Servo.PlayAnimation("ReachMid");
			Prop("PotFire").Hide();
			Hotspot("Plate").Clickable = true;
			yield return C.Servo.WalkTo(Prop("Pot"));
			yield return C.Servo.Face(Prop("Pot"));
			C.Servo.AddInventory(I.Glue, 1f);
			SystemAudio.Play("pickup");
			yield return C.Servo.PlayAnimation("ReachMid");
			Prop("Pot").Show(false);
		}
		yield return E.Break;
	}

	/// <summary>
	/// Looking at or using items on the exit hotspots only yields E.ConsumeEvent, with no other
	/// steps.
	/// </summary>
	private System.Collections.IEnumerator OnLookAtHotspotYard(IHotspot hotspot)
	{
		yield return E.ConsumeEvent;
	}

	private System.Collections.IEnumerator OnLookAtHotspotHall(IHotspot hotspot)
	{
		yield return E.ConsumeEvent;
	}

	private System.Collections.IEnumerator OnUseInvHotspotHall(IHotspot hotspot, IInventory item)
	{
		yield return E.ConsumeEvent;
	}

	private System.Collections.IEnumerator OnUseInvHotspotYard(IHotspot hotspot, IInventory item)
	{
		yield return E.ConsumeEvent;
	}

	/// <summary>
	/// Only the flower gets a response here. Any other item on the pot prop just ends the event.
	/// </summary>
	private System.Collections.IEnumerator OnUseInvPropPot(IProp prop, IInventory item)
	{
		if (item == I.Flower)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Servo.Say("I should pick the teapot up first.", 174);
		}
		yield return E.Break;
	}

	private System.Collections.IEnumerator OnUseInvPropTea(IProp prop, IInventory item)
	{
		yield return E.Break;
	}

	/// <summary>
	/// The fire ambience restarts only if the fire was lit, matching the stop in OnExitRoom. The
	/// kitchen music starts synced.
	/// </summary>
	IEnumerator OnEnterRoomAfterFade()
	{
		if (Prop("Fire").Visible)
			SystemAudio.PlayAmbientSound("fire", 0.4f);
		SystemAudio.PlayMusicSynced("kitchen", 1f);
		yield return E.Break;
	}

	/// <summary>
	/// Stops the fire ambience only when the Fire prop is visible, pairing with the start on entry.
	/// </summary>
	IEnumerator OnExitRoom(IRoom oldRoom, IRoom newRoom)
	{
		if (Prop("Fire").Visible)
			SystemAudio.StopAmbientSound(0.4f);
		yield return E.Break;
	}
}
