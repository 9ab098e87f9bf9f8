/*
 * Health boost asset with a countdown. Init loads time only while inactive, so calling it
 * mid-boost keeps the remaining time, and CheckBoost ends it at zero or below.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "HealthBoost", menuName = "Create new <HEALTH> BOOST", order = 1011)]
public class HealthBoost : Boost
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
            // For example, with time 2.5 and a step of 1 the timer goes 1.5, then 0.5, then -0.5,
            // which ends the boost.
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
