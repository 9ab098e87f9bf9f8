/*
 * A serializable pair of a name and a float value.
 */
using System;

[Serializable]
public class VarsCloudData
{
    public string name;
    public float value;
}
