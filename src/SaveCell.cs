using UnityEngine;

/// <summary>
/// The save asset that SaveManager writes to data.json and fills back in place. Rows keep the
/// sheets' order.
/// </summary>
public class SaveCell : ScriptableObject
{
	public int MONEY;
	public SkinData[] skins;
	public BallData[] balls;
	public RacketData[] rackets;
}
