/*
 * Activates the trail and particle objects of one entry in objects, chosen at random or by index,
 * and plays that particle.
 */
using UnityEngine;

public class CustomizeObjects : MonoBehaviour 
{
	public ObjectsArray[] objects;

	private int count;
	private int currentMaterialNumber = -1;

	private void Awake()
	{
		count = objects.Length;
    }

    private void FindRenderers()
    {
        count = objects.Length;
    }

    public void SetRandomMaterial()
	{
		if (count == 0)
		{
			return;
		}

        currentMaterialNumber = UnityEngine.Random.Range(0, count);

		SetMaterials();
	}

	public void SetMaterialByNumber(int num)
	{
		// count is read again when it is zero, which covers calls made before Awake has cached it.
		if (count == 0)
        {
            count = objects.Length;
        }

        if (count == 0 || num >= count || num < 0)
		{
			return;
		}

		currentMaterialNumber = num;

		SetMaterials();
	}

	/// <summary>
	/// Entries switched on earlier are not deactivated here, and a missing trail or particle is
	/// skipped.
	/// </summary>
	private void SetMaterials()
	{
		if (objects[currentMaterialNumber].trail)
		{
			objects[currentMaterialNumber].trail.gameObject.SetActive(true);
		}
        if (objects[currentMaterialNumber].particle)
        {
            objects[currentMaterialNumber].particle.gameObject.SetActive(true);
            objects[currentMaterialNumber].particle.Play(true);
        }
    }
}
