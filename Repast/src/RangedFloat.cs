using System;
using UnityEngine;

/// <summary>
/// A range of floats from min to max, for example the credibility values a background fact allows.
/// </summary>
[Serializable]
public class RangedFloat
{
    public float min;
    public float max;

    public RangedFloat(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}

/// <summary>
/// Marks a RangedFloat field with the limits its min and max may take in the inspector.
/// </summary>
public class RangedFloatAttribute : PropertyAttribute
{
    public float min;
    public float max;

    public RangedFloatAttribute(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}
