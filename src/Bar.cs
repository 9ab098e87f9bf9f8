using UnityEngine;

/// <summary>
/// A level bar of total steps, the first Fill of them shown.
/// </summary>
public class Bar : MonoBehaviour
{
	public int total;

	private GameObject[] steps = new GameObject[0];
	private int fill;

	public int Fill
	{
		get
		{
			return fill;
		}
		set
		{
			fill = value;
			for (int i = 0; i < steps.Length; i++)
			{
				steps[i].SetActive(i < fill);
			}
		}
	}

	/// <summary>
	/// Makes one step object per level under the bar, replacing the old ones.
	/// </summary>
	public void Initialize()
	{
		foreach (var step in steps)
		{
			Destroy(step);
		}
		steps = new GameObject[total];
		for (int i = 0; i < total; i++)
		{
			steps[i] = new GameObject("Step" + i);
			steps[i].transform.SetParent(transform, false);
		}
		Fill = fill;
	}
}
