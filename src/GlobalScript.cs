/*
 * Holds the game-wide story flags and the PowerQuest hooks for game start, restore, room changes,
 * input and clicks, plus dialogue scenes shared by several rooms. Each frame UpdateNoPause polls
 * keyboard and mouse for skips, save and restore, restart, GUI navigation and debug keys.
 * OnMouseClick turns a click into a verb for E.ProcessClick. When no room script handles that
 * verb, the Unhandled coroutines reply with a stock line from C.Servo. The stacking, card game and
 * victory coroutines read and set the public flags, which other scripts reach through Globals.
 */
using System.Collections;
using PowerTools;
using PowerTools.Quest;
using static PowerTools.Quest.QuestScript;
using UnityEngine;

public class GlobalScript : GlobalScriptBase<GlobalScript>
{
	/// <summary>
	/// These flags start true. StartCardGame clears Stacking when the card game begins.
	/// </summary>
	public bool OttoGrumpy = true;
	public bool Counting = true;
	public string Number = "number";
	public bool Stacking = true;
	
	/// <summary>
	/// Plot flags and the disturbance counter default to false and zero for a new game.
	/// </summary>
	public bool KnowsAboutHorse;
	public bool CountJoke;
	public bool MustInformOfHorse;
	public bool DungeonAccessible;
	public bool DisturbsCounter;
	public int TimesCounterDisturbed;
	public bool WonStacking;

	/// <summary>
	/// Tea-making state. CheckVictory ends the game once Ingredients reaches 3.
	/// </summary>
	public bool Playing;
	public bool TeaFilled;
	public bool PotFilled;
	public bool AddedFlower;
	public bool TeaBoiling;
	public int Ingredients;
	
	/// <summary>
	/// Only the Italian case is handled, so any other system language keeps whatever language the
	/// settings already hold.
	/// </summary>
	public void OnGameStart()
    {
        // Change language to Italian if it matches system language
        if (Application.systemLanguage == SystemLanguage.Italian)
		{
			E.Settings.Language = "IT";
		}
	}

	public void OnPostRestore(int version)
	{
		// Close option menu when restoring from main menu
		if (G.Options.Visible) G.Options.Hide();
	}
	
	public void OnEnterRoom() { }
	
	/// <summary>
	/// The empty coroutine hooks still yield E.Break so they compile as iterators and finish at
	/// once.
	/// </summary>
	public IEnumerator OnEnterRoomAfterFade() { yield return E.Break; }

	public IEnumerator OnExitRoom(IRoom oldRoom, IRoom newRoom) { yield return E.Break; }

	public IEnumerator UpdateBlocking() { yield return E.Break; }

	public void Update()
	{

	}
	
	public void UpdateNoPause()
	{
		UpdateInput();
	}
	
	/// <summary>
	/// This runs from UpdateNoPause, so it still polls while the game is paused, and the E.Paused
	/// checks below gate the skip and shortcut keys. debug is true only in a debug build while
	/// backquote or backslash is held.
	/// </summary>
	void UpdateInput()
	{
		// Keyboard/gamepad shortcuts for debugging and navigating GUI
		bool debug = E.IsDebugBuild && (Input.GetKey(KeyCode.BackQuote) || Input.GetKey(KeyCode.Backslash));

		if (!E.Paused)
		{
			// Releasing Escape skips a cutscene, and a left mouse press skips the current line at
			// once.
			if (Input.GetKeyUp(KeyCode.Escape))
				E.SkipCutscene();

			if (Input.GetMouseButtonDown(0))
				E.SkipDialog();

			// Script can't run skips in parallel, so check if held for a duration and then start skipping
			if (Input.GetKey(KeyCode.Escape) || Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Space))
				E.SkipDialog(false);
		}

		// Globally clickable GUI
		if (!E.GetBlocked() && !E.Paused)
		{
			// Shortcuts need an unblocked, unpaused game, so they cannot fire mid-cutscene. F5 and
			// F7 share save slot 1, which is also the slot the options menu's save-and-quit
			// writes, so each overwrites the other.
			if (Input.GetKeyDown(KeyCode.F1))
				G.Options.Show();

			if (Input.GetKeyDown(KeyCode.F5))
				E.Save(1, "Quicksave");

			if (Input.GetKeyDown(KeyCode.F7))
				E.RestoreSave(1);

			if (Input.GetKeyDown(KeyCode.F9))
			{
				// With debug held, F9 restarts in the current room through that room's debug start
				// function. Otherwise it does a plain restart.
				if( debug ) E.Restart(E.GetCurrentRoom(), E.GetCurrentRoom().Instance.m_debugStartFunction);
				else E.Restart();
			}
		}

		// Use DOWN/UP keys to navigate GUI buttons with keyboard/gamepad
		if (Input.GetKey(KeyCode.UpArrow)) E.NavigateGui(eGuiNav.Up);
		// The arrow keys use GetKey, so navigation is requested every frame while a key is held.
		// Return and Escape use GetKeyDown and fire once per press.
		if (Input.GetKey(KeyCode.DownArrow)) E.NavigateGui(eGuiNav.Down);
		if (Input.GetKey(KeyCode.RightArrow)) E.NavigateGui(eGuiNav.Right);
		if (Input.GetKey(KeyCode.LeftArrow)) E.NavigateGui(eGuiNav.Left);
		if (Input.GetKeyDown(KeyCode.Return)) E.NavigateGui(eGuiNav.Ok);
		// This is in addition to Escape's skip handling above, so one press can both skip and
		// cancel.
		if (Input.GetKeyDown(KeyCode.Escape)) E.NavigateGui(eGuiNav.Cancel);

		if (debug)
		{
			// I key gets all items, handy for testing
			if (Input.GetKeyDown(KeyCode.I))
				PowerQuest.Get.GetInventoryItems().ForEach(item => item.Owned = true);

			// Play with time multiplier
			if (Input.GetKeyDown(KeyCode.PageDown))
				Systems.Time.SetDebugTimeMultiplier(Systems.Time.GetDebugTimeMultiplier() * 0.8f);
			// PageDown multiplies by 0.8 while PageUp adds 0.2, so they are not inverses. From 1.0
			// the pair returns to 1.0, but from 2.0 it gives 1.6 and then 1.8.
			if (Input.GetKeyDown(KeyCode.PageUp))
				Systems.Time.SetDebugTimeMultiplier(Systems.Time.GetDebugTimeMultiplier() + 0.2f);
			// End resets time to normal speed.
			if (Input.GetKeyDown(KeyCode.End))
				Systems.Time.SetDebugTimeMultiplier(1.0f);
		}

		// Time multiplier can also be toggled by the period key
		if (E.IsDebugBuild && Input.GetKeyDown(KeyCode.Period)) { Systems.Time.SetDebugTimeMultiplier(4); }
		else if (E.IsDebugBuild && Input.GetKeyUp(KeyCode.Period)) { Systems.Time.SetDebugTimeMultiplier(1); }

		// Holding the period key does what space does and skips dialog
		if (E.IsDebugBuild && Input.GetKey(KeyCode.Period)) E.SkipDialog(false);
	}
	
	public IEnumerator OnAnyClick() { yield return E.Break; }

	public IEnumerator OnWalkTo() { yield return E.Break; }

	public void OnMouseClick(bool leftClick, bool rightClick)
	{
		bool mouseOverClickable = E.GetMouseOverClickable() != null;

		// With an item on the cursor, a right click, a left click on empty space or an active
		// none-cursor drops the item and ends handling, so no verb is processed for that click.
		if (C.Plr.HasActiveInventory)
		{
			if (rightClick || (!mouseOverClickable && leftClick) || Cursor.NoneCursorActive)
			{
				// Clear inventory cursor if nothing clicked on
				I.Active = null;
				return;
			}
		}

		if (!Cursor.NoneCursorActive)
		{
			// Clicks over GUI are left to the GUI. A left click on a clickable uses the held item
			// unless the cursor overrides it, and otherwise uses plain Use. A left click elsewhere
			// walks. A right click only looks when something clickable is under it.
			if (E.GetMouseOverType() != eQuestClickableType.Gui)
			{
				if (leftClick)
				{
					if (mouseOverClickable)
					{
						if (C.Plr.HasActiveInventory && !Cursor.InventoryCursorOverridden)
							E.ProcessClick(eQuestVerb.Inventory);
						else
							E.ProcessClick(eQuestVerb.Use);
					}
					else
						E.ProcessClick(eQuestVerb.Walk);
				}
				else if (rightClick)
				{
					if (mouseOverClickable)
						E.ProcessClick(eQuestVerb.Look);
				}
			}
		}

	}

	/// <summary>
	/// On an inventory item this selects the item as the active inventory and says nothing. On
	/// anything else Servo walks over, faces the target and speaks.
	/// </summary>
	public IEnumerator UnhandledInteract(IQuestClickable mouseOver)
	{
		if (mouseOver.ClickableType == eQuestClickableType.Inventory)
		{
			// "Use" on inventory object puts it back from hotspot to inventory
			E.ActiveInventory = (IInventory)mouseOver;
		}
		else
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			// Don't exert too much effort trying to get cute interactive objects if handling gets missed
			yield return C.Servo.Say("I wouldn't know what to do.");
		}
	}

	public IEnumerator UnhandledLookAt(IQuestClickable mouseOver)
	{
		// The title screen gives no spoken reply to look clicks on its menu props.
		if (R.Current.ScriptName == "Title")
			yield break;
		
		yield return C.FaceClicked();
		// Don't exert too much effort trying to get cute interactive objects if handling gets missed
		yield return C.Servo.Say("I actually don't know what this is.");
		yield return C.Servo.Say("Please inform Solmevel, because this shouldn't happen.");
	}

	public IEnumerator UnhandledUseInvInv(Inventory invA, Inventory invB)
	{
		// Using an item on itself just drops it from Servo's cursor, and E.ConsumeEvent marks the
		// click as handled.
		if (invA == invB)
		{
			C.Servo.ActiveInventory = null;
			yield return E.ConsumeEvent;
		}
		else
			yield return C.Servo.Say("I don't know how to use them together.");
	}

	public IEnumerator UnhandledUseInv(IQuestClickable mouseOver, Inventory item)
	{
		// Servo only walks and faces when the target is not inventory. Using an item on another
		// item gets an answer on the spot.
		if( !(mouseOver is IInventory) )
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
		}
		
		// VentriBook, Glue and Iron each get their own refusal, and any other item falls through
		// to the general line.
		if( item == I.VentriBook )
		{
			yield return C.Servo.Say("Whatever I have to say, I can say it with my own voice.");
		}
		else if( item == I.Glue )
		{
			yield return C.Servo.Say("That doesn't need to be glued.");
		}
		else if( item == I.Iron )
		{
			yield return C.Servo.Say("I don't want to burn it.");
		}
		else
		{
			// Don't exert too much effort trying to get cute interactive objects if handling gets missed
			yield return C.Servo.Say("I wouldn't know what to do.");
		}
	}

	/// <summary>
	/// Ends by giving Servo the Pawns item. AskPieces reaches this only once, because afterwards
	/// GetEverHadInventory(I.Pawns) is true. WonStacking is not set here.
	/// </summary>
	public IEnumerator StackingChallenge()
	{
		yield return C.Stacker.Say("Let's do this.");
		yield return C.Stacker.Say("I can give up stacking if you prove your worth.");
		yield return C.Stacker.Say("Show me how many pawns you can stack.");
		yield return C.Stacker.Say("My personal best is 2.");
		yield return C.Servo.Say("Can I use rooks? Pawns are round!");
		yield return C.Stacker.Say("That's what makes it challenging.");
		yield return C.Stacker.Say("If you stack more than two pawns, I'll admit my defeat.");
		yield return C.Stacker.Say("And I can get back to playing cards again.");
		
		yield return C.Servo.PlayAnimation("ReachMid");
		C.Servo.AddInventory( I.Pawns );
		yield return E.Break;
	}

	public IEnumerator AskPieces()
	{
		yield return C.Servo.Say("Can I have your pieces?");
		// WonStacking is checked before the pawn history because a winner has also held the pawns
		// and would otherwise get the record line.
		if (Globals.WonStacking)
		{
			yield return C.Stacker.Say("I told you, I need entertainment.");
			yield return C.Stacker.Say("When Gary is ready for another game, you can have them.");
		}
		else if (C.Servo.GetEverHadInventory(I.Pawns))
		{
			yield return C.Stacker.Say("I told you, not before you beat my stacking record.");
		}
		else
		{
			// E.WaitFor runs the whole challenge scene and waits for it to finish before
			// continuing.
			yield return E.WaitFor(() => Globals.StackingChallenge());
		}
		yield return E.Break;
	}
	
	/// <summary>
	/// Switches both characters to their card animations, then turns Stacking off and Playing on,
	/// so later checks of those flags see the card game as running.
	/// </summary>
	public IEnumerator StartCardGame()
	{
		yield return C.Stacker.Say("Hey Gary, ready for another match?");
		yield return C.Counter.Say("Sure!");
		
		C.Counter.AnimIdle = "Play";
		C.Counter.AnimTalk = "Play";
		C.Stacker.AnimIdle = "Cards";
		C.Stacker.AnimTalk = "Cards";
		
		Globals.Stacking = false;
		Globals.Playing = true;
	}

	public IEnumerator CheckVictory()
	{
		// Only exactly 3 ingredients starts the ending. With fewer, the method just yields
		// E.Break.
		if (Ingredients == 3)
		{
			yield return C.Master.Say("We have it, servant.");
			yield return C.Master.Say("I can now perform the spell!");
			
			yield return C.Servo.Say("Great news, master.");
			yield return C.Servo.Say("What's the plan now?");
			yield return C.Master.Say("Don't be impatient, I need fourteen days to make it work.");
			yield return C.Servo.Say("Why fourteen?");
			yield return C.Master.Say("For reasons beyond your understanding.");
			yield return C.Master.Say("Now go. In two weeks time, we'll conquer the town.");
			// Music stops and the screen fades before the caption, and the change to the
			// Transition room comes last.
			Audio.StopMusic();
			yield return E.FadeOut();
			yield return C.Display("...two weeks later...");
			yield return E.ChangeRoom(R.Transition);
		}
		yield return E.Break;
	}

	/// <summary>
	/// Only the title room is changed. Each menu prop plays an animation named after the language
	/// code; for example, with "IT" the New prop plays "new_IT". GuiOptions.OnClickLang calls this
	/// after switching language.
	/// </summary>
	public void TranslateImages()
	{
		if (R.Current == R.Title)
		{
            Prop("New").Animation = "new_" + Settings.Language;
            Prop("Load").Animation = "load_" + Settings.Language;
            Prop("Opt").Animation = "opt_" + Settings.Language;
            Prop("Quit").Animation = "quit_" + Settings.Language;
        }
	}
}
