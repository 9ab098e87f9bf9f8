/*
 * Drives the computer opponent in a rally: it serves, slides sideways to points, and, while ball
 * checking runs, backs off or swings depending on how far the ball is along z. MainController
 * hands it the transform, animator, racket triggers and ball, then calls SetDifficulty, ThrowBall,
 * MoveOnPoint, SetState and SetBallChecking. A swing opens the TennisPlayer up or down trigger for
 * a slice of the animation time. The shared isPunched flag blocks a new swing until the window or
 * the punch timer clears it, and state decides which logic runs.
 */
using System.Collections;
using UnityEngine;
public class BotController : MonoBehaviour
{
    public PlayerState state;
    private PlayerState prevState;
    public Animator botAnimator;
    public Transform botTransform;
    public Rigidbody botBody;
    private float speed;
    private Coroutine moveCoroutine;
    private Coroutine ballCoroutine;
    [Header("Animations:")]
    public AnimationClip UpPunchAnimation;
    [Range(0f, 1f)]
    public float startRateUpPunch = 0.1f;
    [Range(0f, 1f)]
    public float endRateUpPunch = 0.9f;
    [Range(0f, 1f)]
    public float startRateDownPunch = 0.1f;
    [Range(0f, 1f)]
    public float endRateDownPunch = 0.9f;
    private float startRateUp;
    private float endRateUp;
    public AnimationClip DownPunchAnimation;
    private float startRateDown;
    private float endRateDown;
    [Header("Tennis player:")]
    public TennisPlayer tennisCtrl;
    [Header("Edges:")]
    [Range(0f, 10f)]
    public float leftEdge = 5f;
    [Range(-10f, 0f)]
    public float rightEdge = -5f;
    [Range(0f, 10f)]
    public float minInterval = 3f;
    [Range(0f, 10f)]
    public float maxInterval = 4f;
    [Header("Ball params:")]
    public BallController ballCtrl;
    public Transform ballTransform;
    public Rigidbody ballBody;
    private float deltaSpeed = 10f;
    private bool isPunched;
    /// <summary>
    /// Swing durations in seconds; they stay at 1 when no clip is assigned, otherwise Awake
    /// replaces them.
    /// </summary>
    private float upPunchTime = 1f;
    private float downPunchTime = 1f;
    [HideInInspector]
    public float downTriggerHeight = 1f;
    public System.Action startGameAction;
    /// <summary>
    /// One cached WaitForFixedUpdate reused by both loops, so every step lines up with the physics
    /// tick.
    /// </summary>
    private YieldInstruction yi = new WaitForFixedUpdate();
    
    private void Awake()
    {
        // The swing uses 70% of the clip length, so a 2 s clip gives a 1.4 s swing.
        if (UpPunchAnimation) upPunchTime = UpPunchAnimation.length * 0.7f;
        if (DownPunchAnimation) downPunchTime = DownPunchAnimation.length * 0.7f;
    }

    /// <summary>
    /// Narrows the racket hit window from both ends by a difficulty margin. With the default 0.1 to
    /// 0.9 rates, TRAINING gives 0.3 to 0.7 of the swing, AVERAGE 0.2 to 0.8 and UNBEATABLE keeps
    /// 0.1 to 0.9. Any other value leaves the margin at zero. It has to run before any swing, since
    /// the four working rates start at zero.
    /// </summary>
    public void SetDifficulty(GameDifficulty diff)
    {
        float dif = 0f;
        switch (diff)
        {
            case GameDifficulty.TRAINING:
                dif = 0.2f;
                break;
            case GameDifficulty.AVERAGE:
                dif = 0.1f;
                break;
            case GameDifficulty.UNBEATABLE:
                dif = 0f;
                break;
        }
        startRateUp = startRateUpPunch + dif;
        endRateUp = endRateUpPunch - dif;
        startRateDown = startRateDownPunch + dif;
        endRateDown = endRateDownPunch - dif;
    }

    public void SetBall(BallController ball)
    {
        // With null, the old controller reference is kept but transform and body are cleared,
        // which makes the ball check loop skip its logic.
        if (ball != null)
        {
            ballCtrl = ball;
            ballTransform = ball.transform;
            ballBody = ball.GetComponent<Rigidbody>();
        }
        else
        {
            ballTransform = null;
            ballBody = null;
        }
    }

    private void SetAnimatorSpeed()
    {
        if (botAnimator) botAnimator.SetFloat("speed", speed);
    }

    public void ThrowBall()
    {
        // Without an animator nothing happens: no serve and no startGameAction.
        if (botAnimator)
        {
            botAnimator.SetTrigger("inning");
            StartCoroutine(StartRoundAfterInning());
        }
    }

    public void SetState(PlayerState newState)
    {
        // The recorded previous state is what MoveToCurrentPoint reads when it finishes.
        prevState = state;
        state = newState;
    }

    public void StopRound()
    {
        SetState(PlayerState.DEACTIVATE);
        speed = 0f;
        // Clearing both swing triggers keeps a queued swing from firing at the start of the next
        // round.
        if (botAnimator)
        {
            botAnimator.SetBool("punched", false);
            botAnimator.SetFloat("speed", speed);
            botAnimator.ResetTrigger("up_punch");
            botAnimator.ResetTrigger("down_punch");
        }
    }

    private IEnumerator StartRoundAfterInning()
    {
        // Holds isPunched for the whole throw so the ball check loop cannot start its own swing.
        // The up swing comes 1.5 s after the inning trigger, and startGameAction fires 0.5 s after
        // that.
        isPunched = true;
        botAnimator.SetBool("punched", true);
        yield return new WaitForSeconds(1.5f);
        botAnimator.SetTrigger("up_punch");
        StartCoroutine(SetTriggerForRacket(true, upPunchTime));
        yield return new WaitForSeconds(0.5f);
        isPunched = false;
        botAnimator.ResetTrigger("inning");
        if (startGameAction != null) startGameAction();
        SetState(PlayerState.DEACTIVATE);
    }

    public void MoveOnPoint(float xPos, float speedKoef)
    {
        // Only one move runs at a time; a new target replaces the old one.
        if (moveCoroutine != null) StopCoroutine(moveCoroutine);
        moveCoroutine = StartCoroutine(MoveToCurrentPoint(new Vector3(xPos, botTransform.position.y, botTransform.position.z), speedKoef));
    }

    private IEnumerator MoveToCurrentPoint(Vector3 pos, float speedKoef)
    {
        speed = 0.8f;
        SetState(PlayerState.RUN_TO_POINT);
        SetAnimatorSpeed();
        while ((pos - botTransform.position).sqrMagnitude > 0.1f)
        {
            yield return yi;
            // Each step covers fixedDeltaTime × 0.8 × speedKoef of the remaining distance. With a
            // 0.02 s step and speedKoef 5 that is 8%, so the bot slows as it nears the target. It
            // stops once the squared distance is 0.1 or less, about 0.32 units.
            botTransform.position = Vector3.Lerp(botTransform.position, pos, Time.fixedDeltaTime * speed * speedKoef);
        }
        // Ends in IDLE unless the recorded previous state is DEACTIVATE, so any SetState call made
        // during the move decides the outcome.
        SetState(prevState != PlayerState.DEACTIVATE ? PlayerState.IDLE : PlayerState.DEACTIVATE);
        speed = 0f;
        SetAnimatorSpeed();
    }

    public void SetBallChecking(bool isActive)
    {
        if (isActive)
        {
            ballCoroutine = StartCoroutine(CheckBallCoroutine());
        }
        else
        {
            if (ballCoroutine != null) StopCoroutine(ballCoroutine);
            SetState(PlayerState.DEACTIVATE);
        }
    }

    private IEnumerator CheckBallCoroutine()
    {
        float dz = 0f;
        float punchTime = 0f;
        // Runs once per physics step until SetBallChecking(false). lastZ starts at 5 and then
        // holds the ball z from the previous step, so ballZ > lastZ means the ball moved toward
        // larger z.
        float ballZ = ballTransform ? ballTransform.position.z : 0f;
        float lastZ = 5f;
        while (true)
        {

            // Nothing here runs while deactivated, walking to a point or without a ball, but the
            // punch timer below still counts down.
            if (state != PlayerState.DEACTIVATE && state != PlayerState.RUN_TO_POINT && ballTransform)
            {
                ballZ = ballTransform.position.z;
                dz = Mathf.Abs(ballTransform.position.z - botTransform.position.z);
                // Ball level with or beyond the bot on z: back off along local z at 2 units per
                // second (2.5 × 0.8) until leftEdge, unless a swing is in progress.
                if (ballZ >= botTransform.position.z)
                {
                    if (!isPunched && botTransform.position.z < leftEdge)
                    {
                        speed = -0.8f;
                        botTransform.Translate(0f, 0f, 2.5f * speed * Time.fixedDeltaTime);
                    }
                    else speed = 0f;
                    SetAnimatorSpeed();
                }
                else if (dz <= minInterval && ballZ > lastZ)
                {
                    // Reached when the ball is within minInterval and its z rose since the last
                    // step; the bot keeps backing off to make room.
                    if (botTransform.position.z < leftEdge)
                    {
                        speed = -0.8f;
                        botTransform.Translate(0f, 0f, 2.5f * speed * Time.fixedDeltaTime);
                    }
                }
                else if (dz > minInterval && dz <= maxInterval)
                {
                    // A distance in (minInterval, maxInterval], 3 to 4 units by default, is the
                    // swing zone.
                    if (state != PlayerState.RUN_TO_POINT) speed = 0f;
                    if (!isPunched)
                    {
                        isPunched = true;

                        // A ball lower than downTriggerHeight gets the down swing and DownTrigger;
                        // otherwise the bot uses the up swing and UpTrigger.
                        var isDown = ballTransform.position.y < downTriggerHeight;
                        botAnimator.SetTrigger(isDown ? "down_punch" : "up_punch");
                        // punchTime drives the fallback timer below, which ends the swing on its
                        // own schedule.
                        punchTime = isDown ? downPunchTime : upPunchTime;
                        StartCoroutine(SetTriggerForRacket(!isDown, punchTime));
                        botAnimator.SetBool("punched", true);
                        if (speed == 0) SetState(PlayerState.PUNCH);
                    }
                }
            }
            // Таймер удара и кдешки
            if (punchTime > 0f)
            {
                // When the timer runs out, both racket triggers are disabled and isPunched is
                // cleared, whatever the window coroutine is doing.
                punchTime -= Time.fixedDeltaTime;
                if (punchTime <= 0f)
                {
                    if (tennisCtrl)
                    {
                        if (tennisCtrl.UpTrigger) tennisCtrl.UpTrigger.enabled = false;
                        if (tennisCtrl.DownTrigger) tennisCtrl.DownTrigger.enabled = false;
                    }
                    botAnimator.SetBool("punched", false);
                    isPunched = false;
                }
            }
            SetAnimatorSpeed();
            yield return yi;
            lastZ = ballZ;
        }
    }

    private IEnumerator SetTriggerForRacket(bool isUpPunch, float punchTime)
    {
        // Opens the matching trigger between the start and end fractions of the swing. Example: a
        // 0.7 s up swing on AVERAGE (0.2 to 0.8) waits 0.14 s, enables UpTrigger, waits 0.42 s,
        // then closes both triggers.
        yield return new WaitForSeconds(punchTime * (!isUpPunch ? startRateDown : startRateUp));
        if (tennisCtrl)
        {
            if (tennisCtrl.UpTrigger && isUpPunch) tennisCtrl.UpTrigger.enabled = true;
            if (tennisCtrl.DownTrigger && !isUpPunch) tennisCtrl.DownTrigger.enabled = true;
        }
        yield return new WaitForSeconds(punchTime * ((!isUpPunch ? endRateDown - startRateDown : endRateUp - startRateUp)));
        if (tennisCtrl)
        {
            if (tennisCtrl.UpTrigger) tennisCtrl.UpTrigger.enabled = false;
            if (tennisCtrl.DownTrigger) tennisCtrl.DownTrigger.enabled = false;
        }
        botAnimator.ResetTrigger("up_punch");
        botAnimator.ResetTrigger("down_punch");
        isPunched = false;
    }
}
