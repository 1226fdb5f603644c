using Xunit;

public class TitleTests : Play
{
	[Fact]
	public void J1_NewGameGoesToTheIntroAndQuitQuits()
	{
		string title = Start();
		Assert.Contains("== Title ==", title);
		Assert.Contains("* New: new_EN", title);
		Assert.Equal("", Run("look New"));
		Assert.Contains("== Intro ==", Run("click New"));
		Start();
		Assert.Contains("Game quit.", Run("click Quit"));
	}

	[Fact]
	public void J2_IntroNarratesThenTheCaveOpens()
	{
		Start();
		string intro = Run("click New");
		Assert.Contains("* music: intro", intro);
		Assert.Contains("[Narrator] Inside a manor frozen in time, evil has no hurry.", intro);
		Assert.Contains("[Narrator] Two hundred years have passed. And now the resurgence begins.", intro);
		Assert.Contains("== Cave ==", intro);
		Assert.EndsWith("Servo: I need to find a way to wake him up, or the plan will fail.\n", intro);
		Assert.Contains("There is no Nothing here.", Run("click Nothing"));
	}
}
