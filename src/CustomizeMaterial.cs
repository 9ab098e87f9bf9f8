/*
 * Finds the mesh renderers under root, or under this object when root is unset, and gives all of
 * them one material set from materialsForPlayer, picked at random or by index. Awake caches the
 * renderer list and the set count, and SetMaterialByNumber searches again while the list is empty.
 */
using System;
using UnityEngine;

/// <summary>
/// Customize material.
/// Script for set "random" material on gameObject
/// </summary>
public class CustomizeMaterial : MonoBehaviour 
{
	private Renderer[] renderers;

	public MaterialsArray[] materialsForPlayer;
	public Transform root;

	private int count;
	private int currentMaterialNumber = -1;

	private void Awake()
	{
		FindRenderers();
	}

	/// <summary>
	/// MeshRenderers are searched first, and SkinnedMeshRenderers only when no MeshRenderer is
	/// found, so the two kinds are never mixed in one list.
	/// </summary>
	private void FindRenderers()
	{
        if (root != null)
        {
            renderers = root.GetComponentsInChildren<MeshRenderer>();
        }
        else
        {
            renderers = GetComponentsInChildren<MeshRenderer>();
        }

		if (renderers.Length == 0)
		{
            if (root != null)
            {
                renderers = root.GetComponentsInChildren<SkinnedMeshRenderer>();
            }
            else
            {
                renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
            }
        }

		count = materialsForPlayer.Length;
	}

	public void SetRandomMaterial()
	{
		if (count == 0 || renderers.Length == 0)
		{
			return;
		}

		// The int overload of Range excludes its upper bound, so with three sets the index is 0, 1
		// or 2.
		currentMaterialNumber = UnityEngine.Random.Range(0, count);

		SetMaterials();
	}

	public void SetMaterialByNumber(int num)
	{
        if (renderers.Length == 0)
        {
            FindRenderers();
        }

        if (count == 0 || num >= count || num < 0 || renderers.Length == 0)
		{
			return;
		}

		currentMaterialNumber = num;

		SetMaterials();
	}

	private void SetMaterials()
	{
		foreach (var renderer in renderers)
		{
			// Renderers destroyed since the search compare as false and are skipped.
			if (renderer)
			{
				renderer.sharedMaterials = materialsForPlayer[currentMaterialNumber].materials;
			}
		}
	}
}
