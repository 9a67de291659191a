// Stand-in for the UnbiasedTime plugin (a clock the player cannot move): here it is the machine's clock.
using System;

public class UnbiasedTime
{
	private static UnbiasedTime instance = new UnbiasedTime();

	public static UnbiasedTime Instance
	{
		get { return instance; }
	}

	public DateTime Now()
	{
		return DateTime.Now;
	}
}
