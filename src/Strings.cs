public static class Strings
{
	/// <summary>
	/// Level scene name per map id.
	/// </summary>
	public static string[] Maps = new string[]
	{
		"Level0", "Level1", "Level2", "Level3", "Level4",
		"Level5", "Level6", "Level7", "Level8", "Level9"
	};
}
