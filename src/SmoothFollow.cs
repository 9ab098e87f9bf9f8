/*
 * Eases this object toward a target each physics step, optionally stopping short of walls between
 * a start point and the target; without damping it calls Set with the target instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmoothFollow : MonoBehaviour {
	[SerializeField]
	public Transform target;
	[SerializeField]
	public float positionDamping;
	[SerializeField]
	public float rotationDamping;
	public bool useDamping = true;

	[Header("WallClip")]
	public bool useWallClip;
	public LayerMask wallClipMask;
	public float sphereCastRadius = 0.3f;
	public Transform wallClipStartPos;
	public Renderer[] transparentRenderers;
	public AnimationCurve transparencyByDistanceCurve;
	public List<Material> materials;
	private new Transform transform;

	private void Awake() {
		transform = base.transform;
		if(target) {
			transform.Set(target);
		}
	}

	private void FixedUpdate() {
		if(!target) {
			return;
		}

		Vector3 position = target.position;
		if(useWallClip) {
			position = WallClipPosition();
		}

		if(useDamping) {
			// Closes deltaTime × positionDamping of the gap per step: 0.02 × 5 moves 10%.
			position = Vector3.Lerp(transform.position,position,Time.deltaTime * positionDamping);
			transform.position = position;
			// Rotation blends from the start point's to the target's by progress along that line,
			// halfway giving t = 0.5; this needs wallClipStartPos even without wall clipping.
			float t = (transform.position - wallClipStartPos.position).magnitude / (wallClipStartPos.position - target.position).magnitude;

			Quaternion rotation = Quaternion.Lerp(wallClipStartPos.rotation,target.rotation,t);
			transform.rotation = Quaternion.Lerp(transform.rotation,rotation,Time.deltaTime * rotationDamping);
		}else {
			transform.Set(target);
		}
	}

	private Vector3 WallClipPosition() {
		RaycastHit raycastHit;
		Vector3 direction = target.position - wallClipStartPos.position;
		Ray ray = new Ray(wallClipStartPos.position - direction.normalized * sphereCastRadius,direction);
		if(Physics.SphereCast(ray,sphereCastRadius,out raycastHit,direction.magnitude + sphereCastRadius,wallClipMask,QueryTriggerInteraction.Ignore)) {
			// Stops six radii short: radius 0.3, hit distance 3 gives 1.2 along the direction.
			return wallClipStartPos.position + (direction.normalized * (raycastHit.distance - sphereCastRadius * 6));
		}
		return target.position;
	}
}
