/*
 * Holds one player's visuals, racket hit triggers and ball handling. Awake disables UpTrigger and
 * DownTrigger so they start off until PlayerController enables one during a punch window.
 * CreateBall spawns a ball at the hand with an upward impulse and passes its Rigidbody to
 * setBallAction. Outside the game scene, the private ball methods show a separate temporary ball,
 * hold it, and bounce it back to the hand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TennisPlayer : MonoBehaviour
{
    public CustomizeMaterial playerCustomize;
    public CustomizeMaterial racketCustomize;

    public ParticleSystem targetParticle;
    public SpriteRenderer spriteMarker;
    public TextMesh botNameMesh;
    public Transform ballPointInHand;
    [Header("Ball prefab:")]
    public Transform ballPrefab;
    private int ballSkin;
    /// <summary>
    /// Receives each spawned ball that has a Rigidbody; when this is null, nothing is notified.
    /// </summary>
    public System.Action<Rigidbody> setBallAction;
    
    [Header("Triggers for game:")]
    public BoxCollider UpTrigger;
    public BoxCollider DownTrigger;

    [Header("Temp ball:")]
    public GameObject tempBall;
    public Transform handTempBallPoint;
    /// <summary>
    /// The temporary ball, created once by ViewBall and reused afterwards.
    /// </summary>
    private Transform createdBall;

    /// <summary>
    /// When true, the temporary-ball methods return at once.
    /// </summary>
    [HideInInspector] public bool isGameScene;
    private Vector3 vecZero = Vector3.zero;
    private YieldInstruction yi = new WaitForFixedUpdate();

    void Awake()
    {
        // A missing reference falls back to the first matching child component.
        if (!botNameMesh)
        {
            botNameMesh = GetComponentInChildren<TextMesh>();
        }
        if (!targetParticle)
        {
            targetParticle = GetComponentInChildren<ParticleSystem>();
        }
        if (targetParticle)
        {
            targetParticle.Stop(true);
        }

        DeactivateTriggers();
    }

    public void DeactivateTriggers()
    {
        if (UpTrigger)
        {
            UpTrigger.enabled = false;
        }
        if (DownTrigger)
        {
            DownTrigger.enabled = false;
        }
    }

    public void SetMarkerColor(Color clr)
    {
        if (targetParticle)
        {
            ParticleSystem.MainModule main = targetParticle.main;
            main.startColor = clr;
        }
    }

    public void SetSpriteMarker(Color clr)
    {
        if (spriteMarker)
        {
            spriteMarker.color = clr;
            spriteMarker.gameObject.SetActive(true);
        }
    }

    public void SetTextMesh(bool isPlayer)
    {
        if (botNameMesh)
        {
            botNameMesh.gameObject.SetActive(isPlayer);
            // Only the player's label is shown, reading PLAYER; bots get an empty, hidden label.
            botNameMesh.text = !isPlayer ? string.Empty : "PLAYER";
        }
    }

    public void SetPlayerActive(bool isActive)
    {
        if (targetParticle)
        {
            if (isActive)
            {
                targetParticle.Play(true);
            }
            else
            {
                targetParticle.Stop(true);
            }
        }
    }

    public void SetBallPrefab(Transform prefab, int skin)
    {
        if (prefab != null)
        {
            ballPrefab = prefab;
        }
        ballSkin = skin;
    }

    public void SetPlayerCustomize(int number = -1)
    {
        if (playerCustomize)
        {
            // Passing -1, or an index past the end of materialsForPlayer, picks a random material.
            // Example: with 4 materials, 4 or -1 is random and 2 is used as given.
            if (number == -1 || number >= playerCustomize.materialsForPlayer.Length)
            {
                playerCustomize.SetRandomMaterial();
            }
            else
            {
                playerCustomize.SetMaterialByNumber(number);
            } 
        }
    }

    public void SetRacketCustomize(int number = -1)
    {
        if (racketCustomize)
        {
            // Same rule as for the body, checked against the racket's own material list.
            if (number == -1 || number >= racketCustomize.materialsForPlayer.Length)
            {
                racketCustomize.SetRandomMaterial();
            }
            else
            {
                racketCustomize.SetMaterialByNumber(number);
            } 
        }
    }
    
    public void CreateBall()
    {
        if (ballPrefab)
        {
            // The ball spawns at ballPointInHand without rotation and gets an 8-unit upward
            // impulse. A prefab without a Rigidbody stays in the scene, but it gets no force and
            // is not passed on.
            Rigidbody rb = Instantiate(ballPrefab, ballPointInHand.position, Quaternion.identity).GetComponent<Rigidbody>();
            if (rb)
            {
                rb.AddForce(Vector3.up * 8f, ForceMode.Impulse);

                if (setBallAction != null)
                {
                    setBallAction(rb);
                }
            }
        }
    }

    void CatchBall()
    {
        if (isGameScene) return;
        
        if (createdBall)
        {
            // Snaps the temporary ball into the hand.
            createdBall.SetParent(handTempBallPoint);
            createdBall.localPosition = vecZero;
        }
    }

    void ThrowDownBall()
    {
        if (isGameScene) return;
        
        if (createdBall)
        {
            // Detaches the ball so MoveBall can move it in world space.
            createdBall.SetParent(null);
            createdBall.localRotation = Quaternion.identity;
            StartCoroutine(MoveBall());
        }
    }

    void ViewBall()
    {
        if (isGameScene) return;
        
        // The temporary ball is instantiated only the first time. Later calls reactivate it and
        // re-parent it to the hand.
        if (createdBall == null)
        {
            createdBall = Instantiate(tempBall, handTempBallPoint.position, handTempBallPoint.rotation).transform;
        }
        if (createdBall)
        {
            createdBall.gameObject.SetActive(true);
            createdBall.SetParent(handTempBallPoint);
            createdBall.localPosition = vecZero;
        }
    }

    private IEnumerator MoveBall()
    {
        // Drops the ball at 5 units per second for 0.3 s, then pulls it back. At the default 0.02
        // s step that is about 15 steps and 1.5 units.
        float timeDown = 0.3f;
        while (timeDown > 0)
        {
            timeDown -= Time.fixedDeltaTime;
            yield return yi;
            createdBall.Translate(0f, -5f * Time.fixedDeltaTime, 0f);
        }

        timeDown = 0.3f;
        while (timeDown > 0)
        {
            timeDown -= Time.fixedDeltaTime;
            yield return yi;
            // Each step covers 10 * fixedDeltaTime of the remaining gap, 20% at 0.02 s, so the
            // final snap below covers what is left.
            createdBall.position = Vector3.Lerp(createdBall.position, handTempBallPoint.position, 10 * Time.fixedDeltaTime);
        }
        createdBall.SetParent(handTempBallPoint);
        createdBall.localPosition = vecZero;
    }
}
