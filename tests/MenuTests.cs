using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void SplashShowsLogoFirst()
	{
		Game.Boot();
		Game.Frames(2);
		Assert.Contains("UISplashScreen", Start.Screen());
	}
}
