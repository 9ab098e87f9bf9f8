using System;

/// <summary>
/// A serializable row with a name, price and numeric state.
/// </summary>
[Serializable]
public class RacketData
{
	public string name;
	public int price;
	public int state;

	/// <summary>
	/// Row states: 0 not owned, 1 owned, 2 selected.
	/// </summary>
	public static class State
	{
		public const int Lock = 0;
		public const int Used = 2;
	}
}
