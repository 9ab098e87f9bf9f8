/*
 * Resets the stored openShop flag to 0 whenever this object wakes.
 */
using UnityEngine;

public class ClearPlayerPrefs : MonoBehaviour
{
    private void Awake()
    {
        PlayerPrefs.SetInt("openShop", 0);
    }
}
