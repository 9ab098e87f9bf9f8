/*
 * Turns pointer drags on a UI element into a per-frame vector. Event-trigger handlers add up the
 * screen-space drag delta, and Update scales it by multiplier over Screen.height into
 * currentVector, then clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ControlsPanel : MonoBehaviour {
	private static ControlsPanel instance;
	public static ControlsPanel Instance {
		get {
			if ( instance == null ) {
				instance = FindObjectOfType<ControlsPanel>();
			}
			return instance;
		}
	}

	public Vector3 currentVector;
	private Vector2 deltaVector2;
	public bool active { get; private set; }
	public float multiplier = 5f;

	private Vector2 lastPoint;
	
	public void PointerDown( BaseEventData eventData ) {
		var data = eventData as PointerEventData;
		this.lastPoint = data.position;
		this.active = true;
	}
	
	public void Drag( BaseEventData eventData ) {
		var data = eventData as PointerEventData;
		// Uses lastPoint minus position, so dragging right or up gives negative components.
		deltaVector2 += lastPoint - data.position;
        lastPoint = data.position;

		this.active = true;
	}

	public void PointerExit( BaseEventData eventData ) {
		this.active = false;

		this.currentVector = Vector3.zero;
	}

	public void Update() {
		// Height-relative scaling: a 108 px drag on a 1080 px screen with multiplier 5 gives 0.5;
		// z stays 0.
		this.currentVector = multiplier * deltaVector2 / Screen.height;
		deltaVector2 = Vector2.zero;
	}
}
