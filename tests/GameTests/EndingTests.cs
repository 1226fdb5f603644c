using PowerTools.Quest;
using Xunit;

public class EndingTests : Play
{
	[Fact]
	public void ThreeIngredientsEndTheGameThroughTheCreditsAndANewGameStarts()
	{
		Start(debug: true);
		Run(WakeTheMaster);
		Run("option Bye", "click Clock_broken", "click Hall", "click Kitchen", "click Yard", "click Flower", "click Stable");
		Run("click Hall", "click Kitchen", "click Yard", "click Stable", "click Hooves", "click Skull", "click Yard", "click Kitchen", "click Tea", "click Pot");
		// Giving Otto the skull and answering Book9, Book4 and Book6 in a row opens the Dungeon.
		// Each five second wait lets Otto ask his next question.
		Run("click Hall", "click Book7", "use Skull on Otto", "wait 5", "use VentriBook on Book9", "wait 5", "use VentriBook on Book4", "wait 5",
			"use VentriBook on Book6", "wait 5", "click Otto", "click Dungeon");
		Run("click Iron", "click Plate", "click Chest", "use Spring on Wheel", "click Stacker", "option 2", "option 4", "click Hall", "click Kitchen");
		// Order matters here: the Hook fixes the pump before anything is filled, the Iron lights
		// the fire before the pot goes on the Plate, and the Hooves boil into the Glue that sticks
		// the Pawns.
		Run("use Hook on Pump", "use Teapot on Pump", "use Pot on Pump", "use Iron on Firebox", "use Pot on Plate", "use Hooves on PotFire",
			"use Teapot on Plate", "use Flower on Teapot", "use Glue on Pawns", "look", "click Hall", "click Dungeon");
		string dungeon = Run("use PawnsGlued on Stacker", "walk Disturb", "click Die", "click Die", "click Die", "click Chess");
		Assert.Contains("Stacker: Hey Gary, ready for another match?", dungeon);
		Assert.Contains("+ Knight", dungeon);
		Run("click Hall", "click Bedroom");
		// Teapot and Knight are the first two ingredients and do not end the game. The debug key
		// then supplies the Stones for the third.
		Assert.DoesNotContain("two weeks later", Run("use Teapot on Master", "use Knight on Master", "key BackQuote+I"));
		string ending = Run("use Stones on Master");
		Assert.Contains("Master: These are stones, yes. But are they \"of pain\"?", ending);
		Assert.Contains("* music stops\n(fade out)\n[DisplayBox] ...two weeks later...\n== Transition ==\n== Credits ==", ending);
		// The credits are expected to print exactly twelve text lines.
		Assert.Equal(12, Count(ending, "[Text] "));
		Assert.Contains("[Text] a game by\n", ending);
		Assert.Contains("[Text] Made in 14 days for AdvJam2023", ending);
		Assert.Contains("== Hall ==\nOtto: You know, I really feel we're made for each other.", ending);
		Assert.Contains("Otto: ...will you marry me?", ending);
		Assert.Contains("Otto: I feel so stupid now.\n(fade out)", ending);
		Assert.Contains("== Title ==", ending);
		Assert.Contains("== Intro ==", Run("click New"));
		// After the new game, the inventory is empty and the ingredient count is zero, while
		// OttoGrumpy reads true again even though Otto was befriended during the run.
		Assert.Empty(PowerQuest.Get.State.Inventory);
		Assert.Equal(0, Globals.Ingredients);
		Assert.True(Globals.OttoGrumpy);
	}

	[Fact]
	public void TwoIngredientsDoNotEndTheGame()
	{
		Start(debug: true);
		Run(WakeTheMaster);
		Run("option Bye", "key BackQuote+I");
		Assert.Contains("Master: It doesn't seem to be screaming.", Run("use Teapot on Master"));
		// The Teapot was refused, so only Knight and Stones count. The total stays at two and the
		// game remains in the Cave.
		string two = Run("use Knight on Master", "use Stones on Master", "wait 5");
		Assert.Equal(2, Globals.Ingredients);
		Assert.DoesNotContain("We have it, servant.", two);
		Assert.Equal("Cave", PowerQuest.Get.GetCurrentRoom().ScriptName);
	}
}
