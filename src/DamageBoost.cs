/*
 * Damage boost asset that counts down from time. Init arms it only while inactive, so a repeat
 * call does not restart the timer, and CheckBoost ends it at zero.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DamageBoost", menuName = "Create new <DAMAGE> BOOST", order = 1013)]
public class DamageBoost : Boost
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
            currentTimer -= subTime;
            // With time 3 and the default step of 1, the third call reaches 0 and ends the boost.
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
