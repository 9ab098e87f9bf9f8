/*
 * On Start, spawns a copy of each prefab in locationObjects at that prefab's own position and
 * rotation and parents it under this object.
 */
using UnityEngine;

public class ObjectsLoader : MonoBehaviour 
{
    public GameObject[] locationObjects;
    private Transform selfTransform;

    private void Start()
    {
        if (locationObjects.Length > 0)
        {
            selfTransform = transform;
            for (int i = 0; i < locationObjects.Length; i++)
            {
                var obj = Instantiate(locationObjects[i], locationObjects[i].transform.position,
                                locationObjects[i].transform.rotation).transform;
                if (obj != null)
                {
                    // SetParent keeps the world position, so each copy stays where the prefab's
                    // transform placed it.
                    obj.SetParent(selfTransform);
                }
            }
        }
    }
}
