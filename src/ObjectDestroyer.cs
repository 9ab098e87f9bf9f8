/*
 * Destroys its own game object time seconds after the component wakes.
 */
using System.Collections;
using UnityEngine;

public class ObjectDestroyer : MonoBehaviour
{
    [Range(0.1f, 20f)]
    public float time = 2f;

    private void Awake()
    {
        StartCoroutine(DestroyObject());
    }

    private IEnumerator DestroyObject()
    {
        yield return new WaitForSeconds(time);
        Destroy(gameObject);
    }
}
