/*
 * Skin row read from the cloud sheet, plus a runtime owned flag.
 */
using System;
using UnityEngine;

[Serializable]
public class SkinCloudData {
	public string name;
	public int price;
	public int gender;

	public bool isBought;
}
