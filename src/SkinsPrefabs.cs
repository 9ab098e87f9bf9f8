/*
 * Serializable pair of a name and a GameObject, both set by the constructor.
 */
using UnityEngine;

[System.Serializable]
public struct SkinsPrefabs
{
	public string name;
	public GameObject prefab;
        
	public SkinsPrefabs(string n, GameObject p)
	{
		name = n;
		prefab = p;
	}
}
