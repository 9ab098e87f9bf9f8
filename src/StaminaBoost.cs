/*
 * Stamina boost asset timed by currentTimer. Init arms it once until it expires, and each
 * CheckBoost subtracts subTime, clearing the timer and the active flag at zero.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StaminaBoost", menuName = "Create new <STAMINA> BOOST", order = 1012)]
public class StaminaBoost : Boost
{
    private float multiplier = 1.0f;

    public override void Init()
    {
        if (!isActive)
        {
            isActive = true;
            currentTimer = time;
        }
    }

    public override void CheckBoost(float subTime = 1.0f)
    {
        if (isActive)
        {
            // With the default step, time counts calls unless the caller passes the elapsed
            // seconds.
            currentTimer -= subTime;
            if (currentTimer <= 0.0f)
            {
                DeactivateBoost();
                isActive = false;
            }
        }
    }

    public override void DeactivateBoost()
    {
        currentTimer = 0.0f;
    }
}
