/*
 * Tracks a ball's physics contacts and trigger overlaps and reports them through public Action
 * fields that other code subscribes to. Collisions are sorted by layer indices resolved once in
 * Awake. Floor hits are counted at most once per second, and a racket hit resets that count.
 * Entering a LoseTrigger starts a three-second coroutine that fires enterLoseAreaAction unless
 * leaving the trigger cancels it first. A racket hit replaces the ball's velocity with a
 * randomized impulse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BallController : MonoBehaviour
{
	/// <summary>
	/// Floor bounces counted since the last racket hit; passed to floorCollisionAction and reset to
	/// 0 when a racket hits.
	/// </summary>
	public int collisionNumbers;

	private int wallLayer;
	private int groundLayer;
	private int racketLayer;

	public Action<int> floorCollisionAction;
	public Action wallCollisionAction;
	public Action enterLoseAreaAction;
	public Action<TennisPlayer> racketCollisionAction;
    
	/// <summary>
	/// Time of the last counted floor hit; a negative value means none yet, so the first floor hit
	/// always counts.
	/// </summary>
	private float lastTime = -1f;
	
	private Rigidbody body;
	
	public AudioClip[] wallSounds;
	public AudioClip[] racketSounds;

	private AudioSource audioSource;
	private Coroutine loseCoroutine;

	/// <summary>
	/// Created once and reused by every CheckLose wait, so no new object is allocated per second.
	/// </summary>
	YieldInstruction yi = new WaitForSeconds( 1f );

	private void Awake()
	{
		audioSource = GetComponent<AudioSource>();
		body = GetComponent<Rigidbody>();
		
		wallLayer = LayerMask.NameToLayer("Walls");
		groundLayer = LayerMask.NameToLayer("Floor");
		racketLayer = LayerMask.NameToLayer("Racket");
	}

	void OnCollisionEnter(Collision collision)
	{
		var layer = collision.gameObject.layer;

		if (layer == wallLayer)
		{
			wallCollisionAction?.Invoke();
			if (audioSource && wallSounds.Length > 0)
			{
				audioSource.PlayOneShot(wallSounds.RandomItem());
			}
		}
		else if (layer == groundLayer)
		{
			var time = Time.time;

			// Debounce: hits at 2.0, 2.5 and 3.1 s count only at 2.0 and 3.1, because 2.5 - 2.0 is
			// under 1.
			if (lastTime < 0 || time - lastTime >= 1)
			{
				collisionNumbers++;
				lastTime = time;

				floorCollisionAction?.Invoke(collisionNumbers);
			}
			
			if (audioSource && wallSounds.Length > 0)
			{
				audioSource.PlayOneShot(wallSounds.RandomItem());
			}
		}
	}
	
	/// <summary>
	/// Adds one per one-second wait and stops at three, so the lose event fires about 3 s after
	/// entry.
	/// </summary>
	IEnumerator CheckLose() {
		float inLoseTriggerSeconds = 0f;
		while(true) {
            yield return yi;
            inLoseTriggerSeconds++;
            if (inLoseTriggerSeconds >= 3f) {
                break;
            }
        }
		enterLoseAreaAction?.Invoke();
	}
	
	void OnTriggerExit(Collider other) {
		if (other.CompareTag("LoseTrigger")) {
			// Nulling the handle tells OnTriggerEnter that no timer is running.
			if (loseCoroutine != null) {
				StopCoroutine(loseCoroutine);
				loseCoroutine = null;
			}
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("LoseTrigger"))
		{
            // Re-entering restarts the timer, so only one countdown is ever running.
            if (loseCoroutine != null) {
                StopCoroutine(loseCoroutine);
			}
			loseCoroutine = StartCoroutine(CheckLose());
		}
		else if ( other.CompareTag( "Player" ) || other.CompareTag( "Enemy" ) )
		{
			var tp = other.GetComponent<TennisPlayer>();
			if ( tp && tp.racketCustomize )
			{
				var racket = tp.racketCustomize.GetComponent<Racket>();

				if ( racketCollisionAction != null && racket )
				{
					collisionNumbers = 0;
					if ( body )
                    {
                        var forw = racket.transform.forward;
                        // Builds a velocity in the y-z plane: y is the racket's forward y if it
                        // points down, else 0.25, times 15; z is |forward.z| times 25; each gets
                        // ±10% jitter.
                        forw = new Vector3(0, (forw.y < 0 ? forw.y : 0.25f) * 15 * UnityEngine.Random.Range(0.9f, 1.1f), (forw.z > 0 ? forw.z : -forw.z) * 25 * UnityEngine.Random.Range(0.9f, 1.1f));

                        if (forw.z > -13)
                        {
                            // Replaces z with -13 scaled by 0.95–1.15, which gives -12.35 to
                            // -14.95 along negative z.
                            forw = new Vector3(0, forw.y, -13 * UnityEngine.Random.Range(0.95f, 1.15f));
                        }
                        else if (forw.z < -17)
                        {
                            forw = new Vector3(0, forw.y, -17 * UnityEngine.Random.Range(0.85f, 1.05f));
                        }
                        
                        // For a ball at or below height 1, y is raised 1.5–2× and z up to 15%.
                        if (body.transform.position.y <= 1)
                        {
                            forw = new Vector3(0, forw.y * UnityEngine.Random.Range(1.5f, 2f), forw.z * UnityEngine.Random.Range(1f, 1.15f));
                        }
                            
						// Zeroing velocity first makes the result independent of incoming speed;
						// scaling by mass makes the impulse change velocity by exactly forw.
						body.velocity = Vector3.zero;
						body.AddForce(forw * body.mass, ForceMode.Impulse);
					}
                    
					racketCollisionAction?.Invoke( racket.player );
					
					if (audioSource && racketSounds.Length > 0)
					{
						audioSource.PlayOneShot(racketSounds.RandomItem());
					}
				}

				// Runs for any TennisPlayer that has racketCustomize, even when no Racket or no
				// listener was found.
				tp.DeactivateTriggers();
			}
		}
	}
}
