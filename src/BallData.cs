/*
 * Serializable record of a ball's name, price and integer state.
 */
using System;
using UnityEngine;

[Serializable]
public class BallData {
	public string name;

	public int price;

	public int state;
}
