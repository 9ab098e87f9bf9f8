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
}
