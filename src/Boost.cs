/*
 * Base asset for a timed boost: editor-set name, type, value, duration and description, plus a
 * countdown that subclasses run through Init, CheckBoost and DeactivateBoost.
 */
using UnityEngine;

public class Boost : ScriptableObject
{
    protected bool isActive = false;
    #region Variables
    public string totemName;
    [Tooltip("Percentages = {value = 0..100}, Units = {value > 0}")]
    public UnitType type;
    public float value;
    [Tooltip("Time > 0 seconds")]
    public float time;
    public string description;
    /// <summary>
    /// Remaining time, counted down by the subclasses' CheckBoost.
    /// </summary>
    public float currentTimer = 0.0f;
    #endregion

    #region Methods (virtual)
    public virtual void Init()
    {

    }

    public virtual void CheckBoost(float subTime = 1.0f)
    {

    }

    public virtual void DeactivateBoost()
    {

    }
    #endregion
}
