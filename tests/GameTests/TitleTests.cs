/*
 * Drives the game through Play: Start returns the title screen text and Run feeds commands and
 * returns what they print, so both tests assert on transcripts.
 */
using UnityEngine;
using Xunit;

public class TitleTests : Play
{
	[Fact]
	public void TitleMenuStartsLoadsOpensOptionsAndQuits()
	{
		string title = Start();
		Assert.Contains("== Title ==\n* New: new_EN\n* Load: load_EN\n* Opt: opt_EN\n* Quit: quit_EN", title);
		Assert.Equal("", Run("look New"));
		Assert.Equal("(there is no save in slot 1)\n", Run("click Load"));
		Assert.Contains("[Options shown]", Run("click Opt"));
		// Run takes several commands in order; Escape goes first, after options were opened, then
		// New starts the intro.
		Assert.Contains("== Intro ==", Run("key Escape", "click New"));
		// Restarts at the title, since New moved play into the intro.
		Start();
		Assert.Equal("Game quit.\n", Run("click Quit"));
		Assert.True(Application.Quitting);
	}

	[Fact]
	public void IntroNarratesThenTheCaveOpens()
	{
		Start();
		string intro = Run("click New");
		Assert.Contains("== Intro ==\n* music: intro\n[Narrator] Inside a manor frozen in time, evil has no hurry.\n[Narrator] A vampire", intro);
		Assert.Contains("[Narrator] Two hundred years have passed. And now the resurgence begins.\n* music stops\n== Cave ==", intro);
		Assert.EndsWith("Servo: I need to find a way to wake him up, or the plan will fail.\n", intro);
		Assert.Equal("Servo: The master had this made when he wasn't even a vampire yet.\n", Run("look Portrait"));
		// An unknown name is reported as absent.
		Assert.Equal("There is no Nothing here.\n", Run("click Nothing"));
	}
}
