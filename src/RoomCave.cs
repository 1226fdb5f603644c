/*
 * Runs one bedroom room in two phases, tracked by part1solved: first the servant must wake the
 * sleeping master, then the awake master hands out the ingredient quest. Waking takes two steps.
 * Repairing the pendulum and moving the hour hand makes the clock strike, which leaves the master
 * drowsy for a while. Then aiming reflected light with the shard at a layer-11 object tagged
 * "AWAKE" sets vampAwake. Update runs the per-frame aiming raycast and the bell and back-to-sleep
 * timers. UpdateBlocking picks up the flags those steps leave behind (mustRing, vampAwake) and
 * plays the blocking wake-up scene. The clock close-up is opened from the clock and closed through
 * the exit hotspots, and it swaps which objects are clickable.
 */
using System.Collections;
using System.Collections.Generic;
using PowerTools;
using PowerTools.Quest;
using PowerScript;
using UnityEngine;

public class RoomCave : RoomScript<RoomCave>
{

	/// <summary>
	/// Starts closed and is flipped only by the window interaction or reset on a phase-two entry.
	/// It also decides whether leaving the SpotHide region brings the light spot back.
	/// </summary>
	bool curtainsClosed = true;
	/// <summary>
	/// The selected hour, always kept within 1..12 by the Minutes handler, which wraps 12 back to
	/// 1. It is also the number of bell strikes per ring, so 3 gives three dings two seconds apart.
	/// </summary>
	int clockTime = 1;
	/// <summary>
	/// Set once the paperweight is used on the pendulum. A ring is queued only when this and
	/// changedTime are both true.
	/// </summary>
	bool pendulumRepaired;
	/// <summary>
	/// True while the servant aims the shard. Update raycasts every frame in this mode, and any
	/// click ends it through OnAnyClick.
	/// </summary>
	bool reflecting;
	/// <summary>
	/// True during the clock close-up, where OnWalkTo swallows walk clicks.
	/// </summary>
	bool clocking;
	/// <summary>
	/// Marks that the hour hand moved during the current close-up. It is cleared whenever the
	/// close-up is closed.
	/// </summary>
	bool changedTime;
	/// <summary>
	/// Hand-off flag: SetClockVisibility(false) sets it and UpdateBlocking turns it into the
	/// AlarmClock timer.
	/// </summary>
	bool mustRing;
	/// <summary>
	/// Dings struck so far in the current ring. It is reset to 0 once it reaches clockTime.
	/// </summary>
	int numberOfTicks;
	/// <summary>
	/// True from the first ding of a ring until the BackToSleep timer fires. While true, the
	/// SweetSpot collider is enabled.
	/// </summary>
	bool vampDrowsy;
	/// <summary>
	/// Raised by the aiming raycast and consumed, then cleared, by UpdateBlocking, which runs the
	/// wake-up scene.
	/// </summary>
	bool vampAwake;
	/// <summary>
	/// Becomes true after the wake-up scene, or on any entry from the Hall.
	/// </summary>
	bool part1solved;

	IEnumerator OnEnterRoomAfterFade()
	{
		SystemAudio.PlayMusic("bedroom");
		// The three branches exclude each other, but the MustInformOfHorse block further down runs
		// after whichever one played.
		if (!part1solved)
		{
			yield return C.Servo.Say("The day has finally come, master.");
			yield return C.Servo.Say("It's time to wake up.");
			yield return E.WaitSkip(.5f);
			yield return C.Master.Say("Another five minutes, mom.");
			yield return E.WaitSkip(.5f);
			yield return C.Servo.Say("Master, it is the day.");
			yield return C.Servo.Say("Two centuries have passed. The time is favorable.");
			C.Master.AnimTalk = "Snore";
			yield return C.Master.Say("*snore*");
			yield return C.Servo.Say("...are you snoring?");
			yield return E.WaitSkip(.5f);
			yield return C.Master.Say("*snore*");
			yield return C.Servo.Say("You're a vampire! You don't even BREATHE!");
			yield return E.WaitSkip(.5f);
			yield return C.Master.Say("*snore*");
			C.Master.AnimTalk = "Idle";
			yield return C.Servo.Say("I need to find a way to wake him up, or the plan will fail.");
		}
		else if (E.FirstOccurrence("part2scene"))
		{
			yield return E.WaitSkip(.25f);
			yield return C.Master.FaceRight();
			yield return C.Master.Say("Ah, my faithful servant.");
			yield return C.Master.Say("As you know, today's the day.");
			yield return C.Servo.Say("I do know, master.");
			yield return C.Master.Say("I need you to find a few crucial ingredients for my spell of eternal darkness.");
			yield return C.Master.Say("Once I have those, daylight will be no more...");
			yield return C.Master.Say("...and those puny humans, without their beloved light, will easily fall under my control!");
			yield return C.Servo.Say("Won't they just resort to fire for illumination?");
			yield return C.Master.Say("Fire needs to be constantly fueled. It's not a long term solution.");
			yield return C.Servo.Say("What if they discovered alternative ways?");
			yield return C.Servo.Say("Like, I don't know, perhaps they learned to harness the power of lightning and use that to generate light.");
			yield return C.Master.Say("You poor simpleton, tell me when in history technology has made such an advancement in two mere centuries.");
			yield return C.Servo.Say("You're probably right.");
			yield return C.Master.Say("Of course I am.");
			yield return C.Master.Say("That's why I'm the master and you're the servant.");
			yield return E.WaitSkip(.5f);
			yield return C.Master.Say("Now, what were we talking about?");
			yield return C.Servo.Say("The spell of eternal darkness.");
			yield return C.Master.Say("Ah, right.");
			yield return C.Master.Say("Bring me the stones of pain, the scream of bitter tears and the mane of a black stallion.");
			yield return C.Master.Say("Any questions?");
			D.WithMaster.Start();
		}
		else if (Globals.CountJoke)
		{
			yield return E.WaitSkip(.25f);
			yield return C.Master.FaceRight();
			// The flag is cleared before the lines play, so the joke plays only once.
			Globals.CountJoke = false;
			yield return C.Master.Say("Ah, servant, I have it now.");
			yield return C.Master.Say("It was \"count\", not \"master\".");
			yield return C.Master.Say("You're the servant and I'm the count.");
			yield return C.Master.Say("So you serve, because I count.");
			yield return C.Servo.Say("Delightful word play.");
			yield return C.Servo.Say("You surely *master* our language.");
			yield return E.WaitSkip(1f);
			yield return C.Master.Say("Oh, for Vlad's sake.");
			// When the horse news follows, the master stays facing right, because that block turns
			// him up at its end.
			if (!Globals.MustInformOfHorse) C.Master.FaceUp();
		}

		if (Globals.MustInformOfHorse)
		{
			yield return E.WaitSkip(.25f);
			yield return C.Master.FaceRight();
			// Clearing MustInformOfHorse and setting KnowsAboutHorse before the dialogue lets the
			// news play once.
			Globals.MustInformOfHorse = false;
			Globals.KnowsAboutHorse = true;
			yield return C.Servo.Say("I must inform you of a setback, master.");
			yield return C.Master.Say("What is it?");
			yield return C.Servo.Say("PowerHooves is dead.");
			yield return C.Master.Say("Oh. Well, a sad occurrence, but no setback.");
			yield return C.Master.Say("His mane can still serve the cause.");
			yield return C.Servo.Say("Actually, master, it seems like you didn't include the stable in your spell.");
			yield return C.Servo.Say("He's been dead for at least 190 years. There's no mane left.");
			yield return E.WaitSkip(.5f);
			yield return C.Master.Say("Then find an alternative.");
			yield return C.Servo.Say("Yes, master.");
			yield return C.Master.FaceUp();
		}
		yield return E.Break;
	}

	IEnumerator OnInteractPropSpring(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		Prop("Spring").Hide();
		C.Servo.AddInventory(I.Spring);
		yield return E.Break;
	}

	#region WINDOW

	IEnumerator OnLookAtHotspotWindow(IHotspot hotspot)
	{
		yield return C.FaceClicked();
		if (curtainsClosed)
		{
			yield return C.Servo.Say("The master had me sew them shut.");
			if (part1solved) yield return C.Master.Say("Best decision of my non-life.");
			else yield return C.Servo.Say("He really loves darkness when he sleeps.");
		}
		else
		{
			yield return C.Servo.Say("I managed to open them barely enough for light to pass through.");
		}
		yield return E.Break;
	}

	IEnumerator OnInteractHotspotWindow(IHotspot hotspot)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		// Once the master is awake the curtains can no longer be changed, and nothing is toggled.
		if (part1solved)
		{
			yield return C.Master.Say("Don't you dare.");
			yield return C.Servo.FaceLeft();
			yield return C.Servo.Say("I wasn't doing anything, I swear.");
			yield break;
		}

		SystemAudio.Play("curtains");
		yield return C.Servo.PlayAnimation("ReachMid");

		// This reads curtainsClosed before the toggle below. Opening closed curtains makes the
		// light clickable and moves the spot to LightSpot, and closing them does the reverse.
		Prop("Light").Clickable = curtainsClosed;
		if (curtainsClosed)
			ShowLight(Point("LightSpot").x, Point("LightSpot").y);
		else
			HideLight();
		// The flip comes after the branches above, which depend on the old value. The curtain
		// animation then follows the new value.
		curtainsClosed = !curtainsClosed;
		Prop("Curtains").Animation = curtainsClosed ? "curtains" : "curtains2";

		// The remark plays only on the first opening.
		if (!curtainsClosed && E.FirstOccurrence("opencurtains"))
		{
			yield return E.WaitSkip(.5f);
			yield return C.Servo.Say("They won't open more than this.");
			yield return C.Servo.Say("I'm great at sewing.");
		}
		yield return E.ConsumeEvent;
	}

	void SetClockVisibility(bool visible)
	{
		Prop("ClockBig").Visible = visible;
		Prop("ClockBigTable").Visible = visible;

		if (visible)
		{
			// Only the clock parts stay clickable during the close-up. The exit hotspots are
			// re-enabled at the end of this method so the player can leave.
			E.DisableAllClickablesExcept("Hours", "Minutes", "Pendulum");
			Prop("Hours").Show();
			Prop("Minutes").Show();
			Prop("Pendulum").Show();
			C.Master.Clickable = false;
			// A repaired pendulum stays shown but unclickable.
			if (pendulumRepaired) Prop("Pendulum").Clickable = false;
		}
		else
		{
			E.RestoreAllClickables();
			Prop("Hours").Hide();
			Prop("Minutes").Hide();
			Prop("Pendulum").Hide();
			C.Master.Clickable = true;

			// A ring is only queued here. UpdateBlocking later starts the AlarmClock timer from
			// mustRing.
			if (changedTime && pendulumRepaired) mustRing = true;

			changedTime = false;
			clocking = false;
		}
		// The exit hotspots are clickable only during the close-up. Their interact handlers call
		// this method with false.
		Hotspot("exit").Clickable = visible;
		Hotspot("exitL").Clickable = visible;
	}
	IEnumerator OnLookAtPropClock(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		if (!pendulumRepaired)
		{
			yield return C.Servo.Say("The master broke the pendulum.");
			yield return C.Servo.Say("He didn't want the clock to ring every hour of his sleep.");
		}
		else
			yield return C.Servo.Say("Such a beautiful clock deserves to be fully functioning.");
		yield return E.ConsumeEvent;
	}
	#endregion

	#region QUILL
	IEnumerator OnLookAtPropPaperweight(IProp prop)
	{
		yield return C.FaceClicked();
		yield return C.Servo.Say("It holds my master's memoirs together.");
		yield return E.Break;
	}

	IEnumerator OnInteractPropPaperweight(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		SystemAudio.Play("pickup");
		yield return C.Servo.PlayAnimation("ReachMid");
		Prop("Paperweight").Hide();
		C.Servo.AddInventory(I.Paperweight);

		// The memoir hotspot becomes clickable only after the paperweight is lifted off it.
		Hotspot("Memoir").Clickable = true;
		yield return E.ConsumeEvent;
	}
	#endregion

	#region MIRROR
	IEnumerator OnLookAtPropMirror(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("The master broke it because he can't see his reflection.");
		yield return E.Break;
	}

	IEnumerator OnInteractPropMirror(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		// This checks ever-had rather than currently-held, so the shard can be taken once even
		// after it leaves the inventory.
		if (C.Servo.GetEverHadInventory(I.Shard))
		{
			yield return C.Servo.Say("There's nothing else I can take.");
		}
		else
		{
			yield return C.Servo.Say("I'll take the last piece of glass.");
			SystemAudio.Play("mirr");
			yield return C.Servo.PlayAnimation("ReachMid");
			C.Servo.AddInventory(I.Shard);
			Prop("Shard").Hide();
		}
		yield return E.Break;
	}
	#endregion

	#region SPOT
	IEnumerator OnLookAtPropLight(IProp prop)
	{
		yield return C.FaceClicked();
		yield return C.Servo.Say("A strand of moonlight filters through the curtains.");
		yield return E.Break;
	}

	IEnumerator OnInteractPropLight(IProp prop)
	{
		yield return E.Break;
	}

	void HideLight()
	{
		Prop("Spot").Instance.GetComponentInChildren<Light>().enabled = false;
	}

	void ShowLight(float x, float y)
	{
		Prop("Spot").Instance.GetComponentInChildren<Light>().enabled = true;
		Prop("Spot").SetPosition(x, y);
	}

	IEnumerator OnUseInvPropLight(IProp prop, IInventory item)
	{
		if (item == I.Shard)
		{
			yield return C.WalkToClicked();
			yield return C.Servo.FaceLeft();
			reflecting = true;
			C.Servo.PlayAnimationBG("Reflect0", true);
			// The spot jumps to the mouse at once. UpdateLightSpot then moves it each frame from
			// Update.
			ShowLight(E.GetMousePosition().x, E.GetMousePosition().y);
			C.Servo.ActiveInventory = null;
			E.Cursor.Visible = false;
			// With no exceptions, every clickable is disabled, and the click that ends aiming
			// reaches OnAnyClick.
			E.DisableAllClickablesExcept();
			G.HoverText.Visible = false;
			G.InventoryBar.Visible = false;
			yield return E.ConsumeEvent;
		}
		yield return E.Break;
	}

	void UpdateLightSpot()
	{
		// This local is never read further down.
		PolygonCollider2D col = Prop("LightPath").Instance.GetComponent<PolygonCollider2D>();

		Vector2 ray_origin = Point("RayStart");
		Vector2 direction = E.GetMousePosition() - ray_origin;
		// If the mouse sits exactly on RayStart the direction would be zero, so it falls back to
		// left to keep the raycast valid.
		if (direction.sqrMagnitude < Mathf.Epsilon) direction = Vector2.left;
		// The filter is left at its defaults, and the layer of each hit is checked in the loop
		// below instead.
		ContactFilter2D filter = new ContactFilter2D();

		List<RaycastHit2D> hits = new List<RaycastHit2D>();
		int count = Physics2D.Raycast(ray_origin, direction, filter, hits);

		// The angle chooses the servant's aiming pose: below 100 plays Reflect2, 100 up to 180
		// plays Reflect1, and anything else plays Reflect0.
		float angle = direction.GetDirectionAngle();

		if (angle < 100)
		{
			C.Servo.PlayAnimationBG("Reflect2", true);
		}
		else if (angle < 180)
		{
			C.Servo.PlayAnimationBG("Reflect1", true);
		}
		else
		{
			C.Servo.PlayAnimationBG("Reflect0", true);
		}

		if (count > 0)
		{
			// Every layer-11 hit moves the spot, so when several are hit the last one in the list
			// wins. If nothing on layer 11 is hit, the spot stays where it was.
			foreach (RaycastHit2D hit in hits)
			{
				if (hit.transform.gameObject.layer == 11)
				{
					ShowLight(hit.point.x, hit.point.y);
					// vampAwake is only ever set here. UpdateBlocking clears it after the scene.
					if (hit.transform.tag == "AWAKE")
						vampAwake = true;
				}
			}
		}
	}
	void Update()
	{
		if (reflecting)
			UpdateLightSpot();

		// Each expiry strikes one ding, and the timer is re-armed until clockTime dings have
		// sounded.
		if (E.GetTimerExpired("AlarmClock"))
		{
			C.Clock.SetTextPosition(-120, -29);
			// The first ding of a ring turns the master drowsy and enables the SweetSpot collider.
			if (!vampDrowsy)
			{
				vampDrowsy = true;
				Prop("SweetSpot").Instance.GetComponent<BoxCollider2D>().enabled = true;
				C.Master.AnimIdle = "Drowsy";
				C.Master.PlayAnimationBG("waking", false);
			}
			SystemAudio.Play("bell");
			C.Clock.SayBG("*ding*");
			numberOfTicks++;

			// Example with clockTime 3: the expiries bring numberOfTicks to 1 and then 2, each
			// re-arming the timer for 2 seconds. The third makes it 3, which resets the count and
			// schedules BackToSleep.
			if (numberOfTicks < clockTime)
				E.SetTimer("AlarmClock", 2);
			else
			{
				numberOfTicks = 0;
				// After the wake-up no back-to-sleep is scheduled, so the master stays awake.
				if (!part1solved)
					E.SetTimer("BackToSleep", 2);
			}
		}
		if (E.GetTimerExpired("BackToSleep"))
		{
			// Guards against a BackToSleep timer that was already running when the wake-up
			// happened.
			if (part1solved) return;
			vampDrowsy = false;
			Prop("SweetSpot").Instance.GetComponent<BoxCollider2D>().enabled = false;
			C.Master.AnimIdle = "Asleep";
			C.Master.PlayAnimationBG("backToSleep", false);
		}
	}

	/// <summary>
	/// The wake-up scene passes false so the servant keeps her reflecting pose while the scene
	/// begins.
	/// </summary>
	void StopReflecting(bool resetAnim = true)
	{
		reflecting = false;
		// The spot goes back to its resting point LightSpot rather than staying where it was
		// aimed.
		ShowLight(Point("LightSpot").x, Point("LightSpot").y);
		E.Cursor.Visible = true;
		E.RestoreAllClickables();
		if (resetAnim)
			C.Servo.StopAnimation();
		G.InventoryBar.Visible = true;
		G.HoverText.Visible = true;
	}

	IEnumerator OnAnyClick()
	{
		// Any click while aiming ends the aiming and is consumed, so it starts no other action.
		if (reflecting)
		{
			StopReflecting();
			yield return E.ConsumeEvent;
		}
		yield return E.Break;
	}

	#endregion

	#region PENDULUM
	IEnumerator OnLookAtPropPendulum(IProp prop)
	{
		yield return C.Servo.Say("The pendulum is missing... the pendulum.");
		yield return E.Break;
	}

	IEnumerator OnInteractPropPendulum(IProp prop)
	{
		yield return E.Break;
	}

	IEnumerator OnUseInvPropPendulum(IProp prop, IInventory item)
	{
		if (item == I.Paperweight)
		{
			pendulumRepaired = true;
			Prop("Pendulum").Animation = "PendulumRepaired";
			// Enabling the Pendulum component and switching the clock to clock2 shows the repaired
			// clock.
			Prop("Pendulum").Instance.GetComponent<Pendulum>().enabled = true;
			Prop("Pendulum").Clickable = false;
			C.Servo.RemoveInventory(item);
			Prop("Clock").Animation = "clock2";
			yield return C.Servo.Say("Ah, now it should work again.");
		}
		else
		{
			yield return C.Servo.Say("I won't be able to repair it with this.");
		}
		yield return E.ConsumeEvent;
	}
	#endregion

	#region HOTSPOT EXIT
	IEnumerator OnInteractHotspotExit(IHotspot hotspot)
	{
		// Closing through an exit restores clickables and may queue the ring; see
		// SetClockVisibility.
		SetClockVisibility(false);
		yield return E.ConsumeEvent;
	}

	IEnumerator OnLookAtHotspotExit(IHotspot hotspot)
	{
		yield return E.ConsumeEvent;
	}

	IEnumerator OnUseInvHotspotExit(IHotspot hotspot, IInventory item)
	{
		yield return E.ConsumeEvent;
	}
	#endregion

	#region CLOCK
	IEnumerator OnInteractPropClock(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		clocking = true;

		SetClockVisibility(true);
		yield return E.ConsumeEvent;
	}

	IEnumerator OnWalkTo()
	{
		// Walk clicks are swallowed during the close-up so the servant does not walk off while the
		// clock parts are shown.
		if (clocking)
		{
			yield return E.ConsumeEvent;
		}
		yield return E.Break;
	}

	IEnumerator OnInteractPropMinutes(IProp prop)
	{
		// The Minutes prop advances the hour. For example, 12 wraps to 1, and the hand animation
		// becomes "Hours1".
		clockTime++;
		if (clockTime > 12) clockTime = 1;
		Prop("Hours").Animation = "Hours" + clockTime;
		SystemAudio.Play("tick");
		changedTime = true;
		yield return E.ConsumeEvent;
	}

	IEnumerator OnLookAtPropMinutes(IProp prop)
	{
		// 12 is read out as midnight. Any other value in range names its hour.
		switch (clockTime)
		{
			case 1:
				yield return C.Servo.Say("It points at one o'clock.");
				break;
			case 2:
				yield return C.Servo.Say("It points at two o'clock.");
				break;
			case 3:
				yield return C.Servo.Say("It points at three o'clock.");
				break;
			case 4:
				yield return C.Servo.Say("It points at four o'clock.");
				break;
			case 5:
				yield return C.Servo.Say("It points at five o'clock.");
				break;
			case 6:
				yield return C.Servo.Say("It points at six o'clock.");
				break;
			case 7:
				yield return C.Servo.Say("It points at seven o'clock.");
				break;
			case 8:
				yield return C.Servo.Say("It points at eight o'clock.");
				break;
			case 9:
				yield return C.Servo.Say("It points at nine o'clock.");
				break;
			case 10:
				yield return C.Servo.Say("It points at ten o'clock.");
				break;
			case 11:
				yield return C.Servo.Say("It points at eleven o'clock.");
				break;
			case 12:
				yield return C.Servo.Say("It points at midnight.");
				break;
		}
		yield return E.Break;
	}
	#endregion

	IEnumerator UpdateBlocking()
	{
		// Clearing the flag first makes each close-up with a change start one ring only, one
		// second later.
		if (mustRing)
		{
			mustRing = false;
			E.SetTimer("AlarmClock", 1);
		}
		if (vampAwake)
		{
			// This is set before the scene plays, so the bell and BackToSleep handlers in Update
			// stop affecting the master.
			part1solved = true;
			vampAwake = false;

			// Passing false restores the cursor and clickables but keeps the reflecting pose. The
			// scene then alternates the light hidden, with a blind pose, and shown, with a preWake
			// pose.
			StopReflecting(false);
			HideLight();

			C.Master.AnimIdle = "blind";
			C.Master.AnimTalk = "blind";
			C.Master.AnimMouth = "bedMouth";
			yield return E.WaitSkip(.25f);
			yield return C.Master.Say("Hey, stop it!");
			yield return E.WaitSkip(.25f);
			ShowLight(Point("LightSpot").x, Point("LightSpot").y);
			C.Servo.StopAnimation();
			C.Master.AnimIdle = "preWake";
			C.Master.AnimTalk = "preWake";
			yield return E.WaitSkip(.25f);
			yield return C.Servo.Say("Today's the day, master.");
			yield return C.Master.Say("Can't we wait five more minutes?");
			yield return E.WaitSkip(.25f);

			HideLight();
			C.Servo.PlayAnimationBG("Reflect1", true);
			C.Master.AnimIdle = "blind";
			C.Master.AnimTalk = "blind";
			yield return E.WaitSkip(.25f);
			yield return C.Master.Say("Ok, ok! I'll get up.");
			yield return E.WaitSkip(.25f);
			ShowLight(Point("LightSpot").x, Point("LightSpot").y);
			C.Servo.StopAnimation();
			C.Master.AnimIdle = "preWake";
			C.Master.AnimTalk = "preWake";

			yield return C.Master.Say("Will you at least leave while I get dressed?");
			yield return C.Servo.Say("Do you promise you won't go back to sleep?");
			yield return C.Master.Say("I do. Just give me a few minutes.");
			E.SetTimer("AlarmClock", 0);
			SystemAudio.Play("door");
			// The servant leaves for the Hall. On return, OnEnterRoom treats the Hall as the
			// previous room and lays out phase two.
			C.Servo.ChangeRoom(R.Hall);
		}
		yield return E.Break;
	}

	void OnEnterRoom()
	{
		// Any entry from the Hall counts as the wake-up having happened.
		if (R.Previous == R.Hall)
		{
			part1solved = true;
		}

		if (!part1solved)
		{
			C.Master.AnimIdle = "asleep";
			C.Master.AnimTalk = "asleep";
			C.Master.AnimMouth = "sleepMouth";
			C.Servo.SetPosition(Point("GameStart"), eFace.Left);
		}
		else
		{
			// Phase-two layout: the memoirs and quill are gone, the curtains are reset to closed,
			// the spot is dark, and the broken clock replaces the working one.
			Hotspot("Memoir").Clickable = false;
			Prop("Memoirs").Hide();
			Prop("Quill").Hide();
			curtainsClosed = true;
			Prop("Curtains").Animation = "curtains";
			HideLight();
			Prop("Clock").Hide();
			Prop("BedMade").Show();
			Prop("Clock_broken").Show();
			// The spring reappears only if it was never picked up.
			if (!C.Servo.GetEverHadInventory(I.Spring))
				Prop("Spring").Show();

			C.Master.AnimIdle = "Idle";
			C.Master.AnimTalk = "Idle";
			C.Master.AnimMouth = "Mouth";
			C.Master.SetPosition(Point("Master"), eFace.Up);
			C.Servo.SetPosition(Point("Enter"), eFace.Left);
		}
	}

	IEnumerator OnUseInvPropClock(IProp prop, IInventory item)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		// Using any item on the clock first plays its look description if it has never been looked
		// at, then opens the close-up.
		if (Prop("Clock").LookCount == 0)
			yield return E.HandleLookAt(Prop("Clock"));

		clocking = true;

		SetClockVisibility(true);
		yield return E.Break;
	}

	IEnumerator OnUseInvPropMirror(IProp prop, IInventory item)
	{
		if (item == I.Shard)
		{
			yield return C.Servo.Say("I can't put it back.");
		}
		yield return E.Break;
	}
	#region REGIONS
	IEnumerator OnEnterRegionSpotHide(IRegion region, ICharacter character)
	{
		// The spot is hidden and unclickable while a character stands in this region.
		Prop("Light").Clickable = false;
		HideLight();
		yield return E.Break;
	}

	IEnumerator OnExitRegionSpotHide(IRegion region, ICharacter character)
	{
		// The spot comes back on leaving only when the curtains are open.
		if (!curtainsClosed)
		{
			Prop("Light").Clickable = true;
			ShowLight(Point("LightSpot").x, Point("LightSpot").y);
		}
		yield return E.Break;
	}

	#endregion

	IEnumerator OnUseInvHotspotWindow(IHotspot hotspot, IInventory item)
	{
		if (item == I.Shard)
		{
			yield return C.FaceClicked();
			yield return C.Servo.Say("If I ripped the curtains open, the master would do the same to me.");
		}
		yield return E.Break;
	}

	#region CHARACTERS
	IEnumerator OnLookAtCharacterMaster(ICharacter character)
	{
		yield return C.FaceClicked();
		// The order matters: awake after the wake-up, then drowsy, then awake-but-unsolved, then
		// asleep.
		if (part1solved)
		{
			yield return C.Servo.Say("There he is, writing his memoirs once again.");
		}
		else if (vampDrowsy)
		{
			yield return C.Servo.Say("He's losing his battle against sleep.");
		}
		else if (vampAwake)
		{
			yield return C.Servo.Say("He's getting ready for his triumph.");
		}
		else
			yield return C.Servo.Say("Two hundred years of slumber and he still can't get enough.");
		yield return E.Break;
	}

	IEnumerator OnLookAtHotspotPortrait(IHotspot hotspot)
	{
		yield return C.FaceClicked();
		yield return C.Servo.Say("The master had this made when he wasn't even a vampire yet.");
		if (part1solved)
		{
			yield return C.Master.Say("I stay the same age forever. It will fade.");
			yield return C.Servo.Say("No, it won't.");
		}
		yield return E.Break;
	}
	IEnumerator OnLookAtPropClock_broken(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("What happened here?");
		yield return C.Master.Say("I had to retaliate for its disrespect towards my sleep.");
		yield return C.Servo.Say("Was it really necessary? It was such a beautiful clock.");
		yield return C.Master.Say("It was either the clock, or you.");
		yield return C.Servo.Say("Then I applaud you for your choice, sir.");
		yield return E.Break;
	}

	IEnumerator OnInteractPropClock_broken(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		if (!C.Servo.GetEverHadInventory(I.Spring))
		{
			yield return C.Servo.Say("This spring is the only thing left intact.");
			SystemAudio.Play("pickup");
			yield return C.Servo.PlayAnimation("ReachMid");
			Prop("Spring").Hide();
			C.Servo.AddInventory(I.Spring);
		}
		else
			yield return C.Servo.Say("There's nothing left to salvage.");
		yield return E.Break;
	}
	#endregion

	#region HOTSPOTS
	IEnumerator OnInteractHotspotHall(IHotspot hotspot)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		if (part1solved)
		{
			SystemAudio.Play("door");
			yield return E.ChangeRoom(R.Hall);
		}
		else
			yield return C.Servo.Say("I need to wake my master first.");
		yield return E.Break;
	}

	IEnumerator OnInteractCharacterMaster(ICharacter character)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		// After the wake-up, talking to the master starts the WithMaster dialogue. In the
		// vampAwake-but-unsolved state, nothing is said.
		if (part1solved)
		{
			yield return C.Servo.Say("Excuse me, master...");
			yield return C.Master.FaceRight();
			D.WithMaster.Start();
		}
		else if (vampDrowsy)
		{
			yield return C.Servo.Say("Master?");
			yield return E.WaitSkip(.5f);
			yield return C.Servo.Say("I'm not sure he's actually waking up.");
		}
		else if (!vampAwake)
		{
			yield return C.Servo.Say("Master?");
			yield return E.WaitSkip(.5f);
			// The extra lines play only the first time.
			if (E.FirstOccurrence("ofpuppets"))
			{
				yield return C.Servo.Say("Master?");
				yield return C.Servo.Say("Where's the dreams that I've been after?");
				yield return E.WaitSkip(.5f);
			}
			yield return C.Servo.Say("This is useless.");
		}
		yield return E.Break;
	}

	IEnumerator OnUseInvCharacterMaster(ICharacter character, IInventory item)
	{
		if (item == I.Teapot)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Master.Face(C.Servo, false);

			// The teapot is accepted only when TeaBoiling and AddedFlower are both set. Otherwise
			// it stays in the inventory with a hint.
			if (!Globals.TeaBoiling)
			{
				yield return C.Master.Say("It doesn't seem to be screaming.");
			}
			else if (!Globals.AddedFlower)
			{
				yield return C.Master.Say("It's a scream, yes... but are its tears bitter?");
			}
			else
			{
				yield return C.Master.Say("This could work! Good job.");
				C.Servo.RemoveInventory(I.Teapot);
				// Each accepted ingredient (teapot, knight or stones) is removed, raises
				// Globals.Ingredients by one, and then waits for Globals.CheckVictory.
				Globals.Ingredients++;
				yield return E.WaitFor(Globals.CheckVictory);
			}
			yield return C.Master.FaceUp();
		}

		else if (item == I.Knight)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Master.Face(C.Servo, false);

			yield return C.Master.Say("Well, it's a black horse.");
			yield return C.Master.Say("It could work.");
			C.Servo.RemoveInventory(I.Knight);
			Globals.Ingredients++;
			yield return E.WaitFor(Globals.CheckVictory);
			yield return C.Master.FaceUp();
		}
		else if (item == I.Stones)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Master.Face(C.Servo, false);

			yield return C.Master.Say("These are stones, yes. But are they \"of pain\"?");
			yield return C.Servo.Say("Ooh yes, I can assure they were very painful.");
			yield return C.Master.Say("Good.");
			C.Servo.RemoveInventory(I.Stones);
			Globals.Ingredients++;
			yield return E.WaitFor(Globals.CheckVictory);
			yield return C.Master.FaceUp();
		}
		else if (item == I.Skull)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Master.Face(C.Servo, false);
			yield return C.Master.Say("Poor PowerHooves. You were such a docile horse.");
			yield return C.Master.FaceUp();
			yield return C.Servo.FaceAway(false);
			yield return E.WaitSkip(.5f);
			yield return C.Servo.Say("I wonder if we knew the same horse.");
		}
		else if (item == I.VentriBook)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Servo.Say("I don't think the master will enjoy my show.");
		}
		else if (item == I.Iron)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Master.Face(C.Servo, false);
			yield return C.Master.Say("Did Carla remember to mark the prisoners for today?");
			yield return C.Servo.Say("Yes, master.");
			yield return C.Master.Say("Good. It makes them crispier.");
			yield return C.Master.FaceUp();
		}
		else if (item == I.Shard)
		{
			yield return C.FaceClicked();
			yield return E.WaitSkip(.5f);
			yield return C.Servo.Say("This isn't a wooden stake.");
		}
		else if (item == I.Paperweight)
		{
			yield return C.FaceClicked();
			yield return C.Servo.Say("If I try to do anything violent to him, he'll do it to me.");
		}
		else
		{
			yield return C.FaceClicked();
			yield return C.Servo.Say("I think he'd scold me if I disturbed him for this.");
		}
		yield return E.Break;
	}

	IEnumerator OnInteractHotspotPortrait(IHotspot hotspot)
	{
		yield return E.Break;
	}

	IEnumerator OnLookAtHotspotPictureL(IHotspot hotspot)
	{
		yield return C.FaceClicked();
		yield return C.Servo.Say("I think this is the castle where my master grew.");
		if (part1solved)
		{
			yield return C.Master.Say("It is indeed.");
		}
		yield return E.Break;
	}

	IEnumerator OnLookAtHotspotHall(IHotspot hotspot)
	{
		yield return E.ConsumeEvent;
	}

	IEnumerator OnUseInvHotspotHall(IHotspot hotspot, IInventory item)
	{
		yield return E.ConsumeEvent;
	}

	IEnumerator OnLookAtHotspotPictureR(IHotspot hotspot)
	{
		yield return C.FaceClicked();
		yield return C.Servo.Say("Some bats flying in the night.");
		yield return E.Break;
	}

	IEnumerator OnLookAtHotspotCanopy(IHotspot hotspot)
	{
		yield return E.Break;
	}

	IEnumerator OnLookAtHotspotBed(IHotspot hotspot)
	{
		yield return C.FaceClicked();
		yield return C.Servo.Say("It looks very comfortable.");
		yield return E.Break;
	}

	IEnumerator OnLookAtHotspotMemoir(IHotspot hotspot)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		if (E.FirstOccurrence("readMemoirs"))
		{
			yield return E.WaitSkip(1f);
			yield return C.Servo.Say("HAHAHAHA.");
			yield return C.Servo.Say("I've never read anything this ridiculous.");
		}
		else
			yield return C.Servo.Say("I've had enough for today.");
		yield return E.Break;
	}

	IEnumerator OnLookAtHotspotNightstand(IHotspot hotspot)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Say("It's the master's nightstand.");
		yield return E.Break;
	}

	IEnumerator OnInteractHotspotNightstand(IHotspot hotspot)
	{
		if (part1solved)
		{
			yield return C.FaceClicked();
			yield return C.Servo.Say("I'd rather not go through the master's belongings if he's awake.");
		}
		else
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Servo.Say("It's empty.");
		}
		yield return E.Break;
	}

	IEnumerator OnInteractHotspotBed(IHotspot hotspot)
	{
		yield return E.Break;
	}

	IEnumerator OnInteractHotspotCanopy(IHotspot hotspot)
	{
		yield return E.Break;
	}

	IEnumerator OnUseInvHotspotBed(IHotspot hotspot, IInventory item)
	{
		yield return E.Break;
	}

	IEnumerator OnUseInvHotspotPortrait(IHotspot hotspot, IInventory item)
	{
		yield return E.Break;
	}
	IEnumerator OnInteractHotspotExitL(IHotspot hotspot)
	{
		SetClockVisibility(false);
		yield return E.ConsumeEvent;
	}

	IEnumerator OnLookAtHotspotExitL(IHotspot hotspot)
	{
		yield return E.ConsumeEvent;
	}

	IEnumerator OnUseInvHotspotExitL(IHotspot hotspot, IInventory item)
	{
		yield return E.ConsumeEvent;
	}
	#endregion

	IEnumerator OnUseInvPropMinutes(IProp prop, IInventory item)
	{
		// Using any item on the Minutes prop gives only this refusal and leaves the clock
		// unchanged.
		yield return C.Servo.Say("This would ruin the clock.");
		yield return E.Break;
	}
}
