/*
 * Exercises the menus: Options controls, prompts, save slots, debug keys, skipping and keyboard
 * focus. Option changes print as text lines, so several tests compare exact slices with
 * Assert.Equal. Settings survive a second Start within a test because Play points QUEST_SAVE_DIR
 * at a folder for each test object before any Start.
 */
using System;
using PowerTools.Quest;
using Xunit;

public class MenuTests : Play
{
	[Fact]
	public void OptionsChangeAndKeepTheSettingsAndSaveAndQuitAsks()
	{
		Start();
		Assert.Contains("[Options shown] Volume: 1.00 | Sub: Voice & Text | Window: Windowed, free cursor | Apply: Apply video changes (off) | Lang: English | BtnExit: Close\n", Run("click Opt"));
		// The volume slider is dragged to 0.3, and Settings must read back exactly 0.3f.
		Run("drag Options Volume 0.3");
		Assert.Equal(0.3f, PowerQuest.Get.Settings.Volume);
		Assert.Contains("[Options] Lang: Italiano\n* New: new_IT", Run("gui Options Lang"));
		// BtnExit saves the settings, so the restart below keeps the Italian New button and shows
		// the volume as 0.30.
		Assert.Contains("(settings saved)", Run("gui Options BtnExit"));
		Assert.Contains("* New: new_IT", Start());
		Assert.Contains("Volume: 0.30", Run("click Opt"));
		Assert.Contains("[Options hidden]", Run("key Escape"));
		Run("click New");
		Assert.Contains("BtnSave: Save & quit", Run("gui InventoryBar BtnSettings"));
		Assert.Contains("[Prompt shown] Ok: Yes | Cancel: Cancel | Text: Do you want to save and quit the game?", Run("gui Options BtnSave"));
		// While the prompt is showing, the Options language entry cannot be clicked.
		Assert.Equal("There is no Options Lang to click.\n", Run("gui Options Lang"));
		Assert.Equal("[Prompt hidden]\n", Run("gui Prompt Cancel"));
		bool ok = false;
		// A prompt with only an Ok text shows no Cancel button, and clicking Ok runs the callback
		// that sets ok.
		Prompt.Show("Sure?", "Yes", () => ok = true);
		Assert.Contains("[Prompt shown] Ok: Yes | Text: Sure?\n[Prompt hidden]", Run("gui Prompt Ok"));
		Assert.True(ok);
		// Yes autosaves to slot 1 and quits. Once Application.Quitting is set, Run skips any
		// further lines.
		Assert.EndsWith("(saved in slot 1: Autosave)\nGame quit.\n", Run("gui Options BtnSave", "gui Prompt Yes"));
	}

	[Fact]
	public void SubtitlesAndWindowCycleAndApplySetsTheResolution()
	{
		Start();
		Run("click Opt");
		// Four presses cycle Sub through every mode and back to Voice & Text.
		Assert.Equal("[Options] Sub: Text, auto advance\n[Options] Sub: Text, wait for click\n[Options] Sub: Voice only\n[Options] Sub: Voice & Text\n",
			Run("gui Options Sub", "gui Options Sub", "gui Options Sub", "gui Options Sub"));
		// Changing Window turns Apply on. Applying sets 1920x1080 fullscreen for Fullscreen and
		// 960x540 windowed for the windowed modes, and then turns Apply off, so clicking it again
		// is rejected.
		Assert.Equal("[Options] Window: Fullscreen\n[Options] Apply: Apply video changes\n* resolution 1920x1080 FullScreenWindow\n[Options] Apply: Apply video changes (off)\n",
			Run("gui Options Window", "gui Options Apply"));
		Assert.Equal("[Options] Window: Windowed, locked cursor\n[Options] Apply: Apply video changes\n[Options] Window: Windowed, free cursor\n* resolution 960x540 Windowed\n[Options] Apply: Apply video changes (off)\n",
			Run("gui Options Window", "gui Options Window", "gui Options Apply"));
		Assert.Contains("There is no Options Apply to click.", Run("gui Options Apply"));
	}

	[Fact]
	public void SaveRestoreAndRestart()
	{
		Start();
		// The slot is empty at first. The quicksave after the paperweight is then restored, which
		// drops the later shard and resets the clock to one o'clock.
		Assert.Contains("(there is no save in slot 1)", Run("key F7"));
		Run("click New", "click Paperweight");
		Assert.Contains("(saved in slot 1: Quicksave)", Run("key F5"));
		Run("click Mirror", "click Clock", "click Minutes", "click exit");
		Assert.Contains("(restored slot 1: Quicksave)\n== Cave ==", Run("key F7"));
		Assert.Equal(new[] { "Paperweight" }, PowerQuest.Get.State.Inventory);
		Assert.Contains("Servo: It points at one o'clock.", Run("click Clock", "look Minutes", "click exit"));
		Assert.Contains("+ Shard", Run("click Mirror"));
		// Save and quit writes the Autosave that Load restores after a restart. F9 goes back to
		// the title, and in debug BackQuote+F9 restarts straight into the Cave.
		Run("key F1", "gui Options BtnSave", "gui Prompt Yes");
		Start();
		Assert.Contains("(restored slot 1: Autosave)\n== Cave ==\n[Options hidden]", Run("click Load"));
		Assert.Contains("== Title ==", Run("key F9"));
		Start(debug: true);
		Assert.Contains("== Cave ==", Run("click New", "key BackQuote+F9"));
		Assert.Equal("Cave", PowerQuest.Get.GetCurrentRoom().ScriptName);
	}

	[Fact]
	public void HoverTextShowsTheDescriptionAndHidesWhileAScriptBlocks()
	{
		Start();
		Run("click New");
		Assert.Equal("(hover: Portrait)\n", Run("point Portrait"));
		// A look blocks the game, so the hover text is cleared while Servo speaks and comes back
		// afterwards.
		Assert.EndsWith("(no hover text)\n(hover: Portrait)\n", Run("look"));
	}

	[Fact]
	public void DebugKeysWorkOnlyInADebugBuild()
	{
		Start();
		Assert.Equal("", Run("key BackQuote+I", "key BackQuote+PageDown", "key Period"));
		Start(debug: true);
		Assert.Contains("+ Stones", Run("key BackQuote+I"));
		// Two PageDowns take the speed from 1 to 0.8 to 0.64, PageUp raises it to 0.84, and End
		// resets it to 1.
		Assert.Equal("* time x0.8\n* time x0.64\n* time x0.84\n* time x1\n",
			Run("key BackQuote+PageDown", "key BackQuote+PageDown", "key BackQuote+PageUp", "key BackQuote+End"));
		// Holding Period runs the game at x4 and skips the narrator's line, and releasing it
		// restores x1.
		string fast = Run("hold Period", "click New");
		Assert.Contains("* time x4", fast);
		Assert.Contains("[Narrator] Inside a manor frozen in time, evil has no hurry.\n(skipped)", fast);
		Assert.Contains("* time x1", Run("release Period"));
	}

	[Fact]
	public void EscapeSkipsACutsceneAndAClickOrSpaceSkipsALine()
	{
		Start();
		// Escape during the intro skips the whole cutscene, but Servo's line after it still plays.
		string intro = Run("click New & 2 key Escape");
		Assert.Contains("(cutscene skipped)", intro);
		Assert.DoesNotContain("Two hundred years have passed", intro);
		Assert.Contains("Servo: I need to find a way to wake him up, or the plan will fail.", intro);
		Assert.Contains("Servo: I'll take the last piece of glass.\n(skipped)", Run("click Mirror & 0.5 click"));
		Assert.Contains("(skipped)", Run("look Master & 0.5 key Space"));
		Assert.EndsWith("(skipped)\n", Run("look Portrait & 0.5 click"));
	}

	[Fact]
	public void AnItalianSystemLanguageStartsInItalianAndAnyOtherKeepsTheSetting()
	{
		// LANG is read at Start. An Italian system language starts in Italian, and once BtnExit
		// has saved that, a French LANG does not change it. Switching the language back and saving
		// gives English.
		Environment.SetEnvironmentVariable("LANG", "it_IT.UTF-8");
		Assert.Contains("* New: new_IT", Start());
		Run("click Opt", "gui Options BtnExit");
		Environment.SetEnvironmentVariable("LANG", "fr_FR.UTF-8");
		Assert.Contains("* New: new_IT", Start());
		Run("click Opt", "gui Options Lang", "gui Options BtnExit");
		Assert.Contains("* New: new_EN", Start());
	}

	[Fact]
	public void ArrowsMoveTheFocusReturnClicksAndEscapeCancels()
	{
		Start();
		Run("click New");
		Assert.Contains("[Options shown]", Run("key F1"));
		// The arrows move the focus between Sub and Window, and Return activates the focused
		// entry.
		Assert.Equal("[Options] focus: Sub\n[Options] focus: Window\n[Options] focus: Sub\n", Run("key DownArrow", "key DownArrow", "key UpArrow"));
		Assert.Equal("[Options] Sub: Text, auto advance\n", Run("key Return"));
		// After Window changes, two DownArrows reach Apply and Return applies the resolution. A
		// second Return prints nothing because Apply is off.
		Assert.Contains("* resolution", Run("gui Options Window", "key DownArrow", "key DownArrow", "key Return"));
		Assert.Equal("", Run("key Return"));
		Assert.Equal("[Options hidden]\n", Run("key Escape"));
	}
}
