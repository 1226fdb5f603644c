/*
 * Reacts to the player's clicks in the yard. Using the kitchen or stable hotspot walks the player
 * to it, turns them toward it and changes to that room, while looking at either hotspot or using
 * an item on it is taken with ConsumeEvent, so no later handler answers. Using the flower plays a
 * pickup sound and a reach animation, hides the flower prop and gives the player the Flower item.
 */
using System.Collections;
using PowerTools;
using PowerTools.Quest;
using PowerScript;

/// <summary>
/// The yard between the kitchen and the stable, where the flower grows.
/// </summary>
public class RoomYard : RoomScript<RoomYard>
{
	IEnumerator OnInteractHotspotKitchen(IHotspot hotspot)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return E.ChangeRoom(R.Kitchen);
	}

	IEnumerator OnInteractHotspotStable(IHotspot hotspot)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return E.ChangeRoom(R.Stable);
	}

	IEnumerator OnLookAtHotspotKitchen(IHotspot hotspot)
	{
		yield return E.ConsumeEvent;
	}

	IEnumerator OnLookAtHotspotStable(IHotspot hotspot)
	{
		yield return E.ConsumeEvent;
	}

	IEnumerator OnUseInvHotspotKitchen(IHotspot hotspot, IInventory item)
	{
		yield return E.ConsumeEvent;
	}

	IEnumerator OnUseInvHotspotStable(IHotspot hotspot, IInventory item)
	{
		yield return E.ConsumeEvent;
	}

	IEnumerator OnInteractPropFlower(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		SystemAudio.Play("pickup");
		yield return C.Servo.PlayAnimation("ReachMid");
		Prop("Flower").Hide();
		C.Servo.AddInventory(I.Flower);
		yield return E.Break;
	}
}
