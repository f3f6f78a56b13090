using System;

public class MyUtils
{
	static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	// seconds since the Unix epoch
	public static double timestamp
	{
		get { return (DateTime.UtcNow - EPOCH).TotalSeconds; }
	}
}
