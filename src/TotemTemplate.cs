/*
 * Editor-made totem definition holding a name, ability text, effect type and value, a duration, a
 * description and the Boost asset it refers to.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Totem", menuName = "Create new totem template", order = 1002)]
public class TotemTemplate : ScriptableObject
{
    public string totemName;
    public string ability;
    [Tooltip("Percentages = {value = 0..100}, Units = {value > 0}")]
    public UnitType type;
    public float value;
    [Tooltip("Time > 0 seconds")]
    public float time;
    public Boost boostTemplate;
    public string description;
}
