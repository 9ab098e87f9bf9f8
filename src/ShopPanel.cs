/*
 * Base panel with empty virtual hooks for setup, opening, closing and selecting an entry by index.
 */
using UnityEngine;

public class ShopPanel: MonoBehaviour
{
	protected bool initialized;

	public virtual void Initialize(){}
	public virtual void OnOpen(){}
	public virtual void OnClose(){}
	public virtual void Select(int index){}
}
