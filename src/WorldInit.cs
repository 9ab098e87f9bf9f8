/*
 * On Awake, instantiates each non-null prefab for this scene, spawns the persistent prefabs only
 * the first time any WorldInit runs, and adds one random item. It then removes its own component.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldInit : MonoBehaviour 
{
    /// <summary>
    /// Static, so it outlives scene loads; it stores prefab references, not the spawned copies, to
    /// mark which persistent prefabs already exist.
    /// </summary>
    public static List<GameObject> instantiatedObjects;

    public GameObject[] prefabs;

    public GameObject[] dontDestroyOnLoadPrefabs;

    public GameObject[] randomSpawn;

    private void Awake()
    {
        if (instantiatedObjects == null)
        {
            instantiatedObjects = new List<GameObject>();
        }

        for (int i = 0; i < prefabs.Length; i++)
        {
            if (prefabs[i] != null)
            {
                Instantiate(prefabs[i]);
            }
        }

        for (int i = 0; i < dontDestroyOnLoadPrefabs.Length; i++)
        {
            // The check is by prefab reference, so a prefab shared by WorldInit objects in several
            // scenes is spawned once per run.
            if (!instantiatedObjects.Contains(dontDestroyOnLoadPrefabs[i]))
            {
                GameObject go = Instantiate(dontDestroyOnLoadPrefabs[i]);
                DontDestroyOnLoad(go);
                instantiatedObjects.Add(dontDestroyOnLoadPrefabs[i]);
            }
        }

        if (randomSpawn != null && randomSpawn.Length > 0)
        {
            var randomItem = randomSpawn.RandomItem();
            if (randomItem != null)
            {
                Instantiate(randomItem);
            }
        }

        // Destroys only this component, leaving its GameObject and the spawned objects in place.
        Destroy(this);
    }

    private bool Contains(int[] array, int number)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] == number)
            {
                return true;
            }
        }
        return false;
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
