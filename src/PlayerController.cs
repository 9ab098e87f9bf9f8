/*
 * Moves the player forward and back along local z from on-screen buttons or the Horizontal axis,
 * and feeds the combined speed to the Animator. Until a round starts, the first click outside the
 * top-right corner fires startGameAction and sets isStarted. A punch locks input, sets animator
 * parameters and starts two coroutines. One turns on the matching TennisPlayer trigger during a
 * hit window set by the difficulty-adjusted rates, and the other unlocks later. MoveOnPoint slides
 * the x position to a target with one coroutine at a time, and punches are refused until it
 * arrives. SetDifficulty must run before punching, since the derived rates start at 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    private PlayerState state;
    public Animator playerAnimator;

    public Transform playerTransform;
    public Rigidbody playerBody;

    [Header("Animations:")]
    public AnimationClip UpPunchAnimation;
    /// <summary>
    /// Seconds a punch keeps input locked. It stays 1 when no clip is assigned; otherwise Awake
    /// sets it to 70% of the clip length.
    /// </summary>
    private float upPunchTime = 1;

    [Range(0f, 1f)]
    public float startRateUpPunch = 0.1f;
    /// <summary>
    /// SetDifficulty derives this and the other three rates from the inspector values. Until it
    /// runs they are 0, so the trigger would be enabled and disabled at the punch start.
    /// </summary>
    private float startRateUp;
    [Range(0f, 1f)]
    public float endRateUpPunch = 0.9f;
    private float endRateUp;
    public AnimationClip DownPunchAnimation;
    private float downPunchTime = 1;

    [Range(0f, 1f)]
    public float startRateDownPunch = 0.1f;
    private float startRateDown;
    [Range(0f, 1f)]
    public float endRateDownPunch = 0.9f;
    private float endRateDown;

    private float speed;
    private float speedMoveBetweenLines;
    /// <summary>
    /// Blocks new punches and new button presses. Punches and SetLocked set it, and LockedCoroutine
    /// clears it.
    /// </summary>
    private bool isLocked;
    [HideInInspector] public bool isStarted;
    /// <summary>
    /// True while MoveToCurrentPoint runs; punches are refused meanwhile.
    /// </summary>
    private bool isMoveToPoint;

    private bool isButtonForwardDown;
    private bool isButtonBackwardDown;

    [Header("Ball:")] 
    public Transform ballPrefab;
    private int ballSkin;
    public System.Action startGameAction;

    [Header("Tennis player:")] 
    public TennisPlayer tennisCtrl;
    private Coroutine moveCoroutine;

    /// <summary>
    /// One instance reused for every fixed-step wait in MoveToCurrentPoint.
    /// </summary>
    private YieldInstruction yi = new WaitForFixedUpdate();

    private void Awake()
    {
        // Example: a 1.5 s clip gives 1.05 s, so the lock ends before the clip finishes playing.
        if (UpPunchAnimation)
        {
            upPunchTime = UpPunchAnimation.length * 0.7f;
        }
        if (DownPunchAnimation)
        {
            downPunchTime = DownPunchAnimation.length * 0.7f;
        }
    }

    public void SetDifficulty(GameDifficulty diff)
    {
        // Harder levels shrink the hit window from both ends. Example: with the defaults 0.1 and
        // 0.9, AVERAGE gives 0.2 to 0.8 of the punch time and UNBEATABLE gives 0.3 to 0.7.
        float add = 0f;
        switch (diff)
        {
            case GameDifficulty.AVERAGE:
                add = 0.1f;
                break;
            case GameDifficulty.UNBEATABLE:
                add = 0.2f;
                break;
            default:
                add = 0f;
                break;
        }

        startRateUp = startRateUpPunch + add;
        endRateUp = endRateUpPunch - add;
        startRateDown = startRateDownPunch + add;
        endRateDown = endRateDownPunch - add;
    }

    public void SetLocked(bool isLock)
    {
        // Locks at once whatever is passed. False only adds an unlock 0.25 s later, while true
        // leaves the lock until another LockedCoroutine clears it.
        isLocked = true;
        if (!isLock)
        {
            StartCoroutine(LockedCoroutine(0.25f));
        }
    }

    public void SetBallPrefab(Transform prefab, int skin)
    {
        if (prefab)
        {
            ballPrefab = prefab;   
        }
        ballSkin = skin;
    }
    
    private void Update () {

        // Before the round starts, speed is held at zero while a click is awaited. When locked but
        // not started, execution falls through to the movement code below.
        if (!isStarted && !isLocked)
        {
            speed = speedMoveBetweenLines = 0f;

            if (Input.GetMouseButtonDown(0))
            {
                // A click counts unless it lands in the top-right corner, where x and y are both
                // at or above 80% of the screen.
                if (Input.mousePosition.y < Screen.height * 0.8f || Input.mousePosition.x < Screen.width * 0.8f)
                {
                    if (startGameAction != null)
                    {
                        startGameAction();
                    }
                    isStarted = true;
                }
            }
            
            return;
        }

        if (playerTransform)
        {
            if (isButtonForwardDown || Input.GetAxis("Horizontal") > 0f)
            {
                // The cap is checked before adding, so speed can pass 1. At 60 fps each frame adds
                // about 0.83, giving 0.83 and then 1.67; going backward works the same way.
                if (speed < 1f)
                {
                    speed += Time.deltaTime * 50;
                }
            }
            else if(isButtonBackwardDown || Input.GetAxis("Horizontal") < 0f)
            {
                if (speed > -1f)
                {
                    speed -= Time.deltaTime * 50;
                }
            }
            else
            {
                // With no input, speed drops to zero at once instead of easing down.
                speed = 0f;
            }
        
            // Moves along local z at 2 units per second for each unit of speed.
            playerTransform.Translate(0, 0, 2f * speed * Time.deltaTime);
            
            // The animator gets the sum, so a sideways slide to a point also plays the walk.
            SetAnimatorFloat("speed", speed + speedMoveBetweenLines);
        }
    }

    public void StopRound()
    {
        // Clears the held on-screen buttons so Update finds no input left over from the round.
        isButtonBackwardDown = isButtonForwardDown = false;
        speed = 0;
        SetAnimatorFloat("speed", speed);
    }

    public void ThrowBall()
    {
        if (playerAnimator)
        {
            playerAnimator.SetTrigger("inning");
            StartCoroutine(StartRoundAfterInning());
        }
    }

    private IEnumerator StartRoundAfterInning()
    {
        // The round counts as started one second after the serve trigger is set.
        yield return new WaitForSeconds(1f);
        isStarted = true;
    }
    
    public void MoveOnPoint(float xPos, bool isPlayPoint)
    {
        // Only one move runs at a time; a new target replaces the running coroutine.
        if (moveCoroutine != null)
        {
            StopCoroutine(moveCoroutine);
        }

        moveCoroutine = StartCoroutine(MoveToCurrentPoint(xPos));
    }

    private IEnumerator MoveToCurrentPoint(float posX)
    {
        isMoveToPoint = true;

        // The value 0.8 drives both the animator speed and the lerp rate below.
        speedMoveBetweenLines = 0.8f;
        SetAnimatorFloat("speed", speed + speedMoveBetweenLines);
    
        float newPosX = playerTransform.position.x;

        // Each fixed step closes fixedDeltaTime * 8 of the remaining x gap, 16% at the default
        // 0.02 s step, until the gap is within 0.05 units. The y and z values are kept as they
        // are.
        while (Mathf.Abs(posX - playerTransform.position.x) > 0.05f)
        {
            yield return yi;
            playerTransform.position = Vector3.Lerp(playerTransform.position, new Vector3(posX, playerTransform.position.y, playerTransform.position.z), Time.fixedDeltaTime * speedMoveBetweenLines * 10f);
        }

        isMoveToPoint = false;
        speedMoveBetweenLines = 0f;
        SetAnimatorFloat("speed", speed + speedMoveBetweenLines);
    }
    
    /// <summary>
    /// The animator helpers skip the call when no Animator is assigned.
    /// </summary>
    private void SetAnimatorFloat(string str, float val)
    {
        if (playerAnimator)
        {
            playerAnimator.SetFloat(str, val);
        }
    }

    private void SetAnimatorBool(string str, bool val)
    {
        if (playerAnimator)
        {
            playerAnimator.SetBool(str, val);
        }
    }

    private void SetAnimatorTrigger(string str)
    {
        if (playerAnimator)
        {
            playerAnimator.SetTrigger(str);
        }
    }

    public void SetForwardDown()
    {
        // Presses are ignored while locked, but the release methods always clear their flag and
        // zero the speed.
        if(!isLocked)
        {
            isButtonForwardDown = true;
        }
    }

    public void SetForwardUp()
    {
        isButtonForwardDown = false;
        speed = 0;
    }

    public void SetBackwardDown()
    {
        if (!isLocked)
        {
            isButtonBackwardDown = true;
        }
    }

    public void SetBackwardUp()
    {
        isButtonBackwardDown = false;
        speed = 0;
    }

    public void ActivateUpperPunch()
    {
        // A punch needs the player unlocked and not sliding to a point. Speed is zeroed so the
        // punch plays standing still.
        if (!isLocked && !isMoveToPoint)
        {
            isLocked = true;
            speed = 0;
            SetAnimatorParams(true, "up_punch", true, upPunchTime);
        }
    }

    public void ActivateDownPunch()
    {
        if (!isLocked && !isMoveToPoint)
        {
            isLocked = true;
            speed = 0;
            SetAnimatorParams(true, "down_punch", false, downPunchTime);
        }
    }

    /// <summary>
    /// Sets the animator state and starts two timers together: one for the racket hit window and
    /// one that unlocks after the same time.
    /// </summary>
    private void SetAnimatorParams(bool isPunched, string punchKind, bool isUpPunch, float time)
    {
        SetAnimatorFloat("speed", speed);
        SetAnimatorBool("punched", isPunched);
        SetAnimatorTrigger(punchKind);
        StartCoroutine(SetTriggerForRacket(isUpPunch, time));
        StartCoroutine(LockedCoroutine(time));
    }

    /// <summary>
    /// Ends a lock after timeout and clears the punched flag. Several can run at once, and the
    /// first to finish unlocks.
    /// </summary>
    private IEnumerator LockedCoroutine(float timeout)
    {
        yield return new WaitForSeconds(timeout);

        isLocked = false;
        SetAnimatorBool("punched", false);
    }

    private IEnumerator SetTriggerForRacket(bool isUpPunch, float punchTime)
    {
        // Example: a 1.05 s up punch at AVERAGE enables the up trigger after 0.21 s and disables
        // it 0.63 s later, at 0.84 s, before the 1.05 s lock ends.
        yield return new WaitForSeconds(punchTime * (isUpPunch ? startRateUp : startRateDown));
        
        if (tennisCtrl)
        {
            if (tennisCtrl.UpTrigger)
            {
                if (isUpPunch)
                {
                    tennisCtrl.UpTrigger.enabled = true;
                }
            }
            // Only the trigger that matches the punch kind is enabled.
            if (tennisCtrl.DownTrigger && !isUpPunch)
            {
                tennisCtrl.DownTrigger.enabled = true;
            }
        }

        yield return new WaitForSeconds(punchTime * (isUpPunch ? (endRateUp - startRateUp) : (endRateDown - startRateDown)));
        // Both triggers are disabled, whichever one was enabled.
        if (tennisCtrl)
        {
            if (tennisCtrl.UpTrigger)
            {
                tennisCtrl.UpTrigger.enabled = false;
            }
            if (tennisCtrl.DownTrigger)
            {
                tennisCtrl.DownTrigger.enabled = false;
            }
        }
    }
}
