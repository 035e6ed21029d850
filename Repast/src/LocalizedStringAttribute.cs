using UnityEngine;

/// <summary>
/// Marks a string field that holds a localization key rather than shown text.
/// </summary>
public class LocalizedStringAttribute : PropertyAttribute
{
}
