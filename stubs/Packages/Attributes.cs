// Stand-in for the Reorderable list attribute (global namespace) and Unity's Playables namespace
// (UnityEngine.Playables), written for this port; the game only names them.
using System;

[AttributeUsage(AttributeTargets.Field)]
public class ReorderableAttribute : Attribute { }

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }
}
