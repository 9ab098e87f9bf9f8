/*
 * Links a racket to its TennisPlayer, searching parents when unassigned, and caches child
 * colliders.
 */
using UnityEngine;

public class Racket : MonoBehaviour
{
	public bool isPlayerRacket;
	public TennisPlayer player;
	private Collider[] colliders;

	private void Awake()
	{
		if (!player)
		{
			player = GetComponentInParent<TennisPlayer>();
		}
		colliders = GetComponentsInChildren<Collider>();
	}
}
