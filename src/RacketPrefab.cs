/*
 * Pairs a display name with a prefab; the constructor sets both.
 */
using UnityEngine;

[System.Serializable]
public struct RacketPrefab {
	public string name;
	public GameObject prefab;

	public RacketPrefab(string n,GameObject p) {
		name = n;
		prefab = p;
	}
}
