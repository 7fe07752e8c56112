namespace SolleNix.AISG
{
	/// <summary>
	/// State byte after each alarm code in an alarm indication.
	/// </summary>
	public enum enumAlarm
	{
		Cleared = 0,
		Active = 1,
	}
}
