// Stand-in for the Shapes package's UI shapes (ThisOtherThing.UI, ThisOtherThing.UI.Shapes),
// written for this port: Graphics that keep their properties and draw nothing.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ThisOtherThing.UI
{
    [Serializable]
    public class ShapeProperties
    {
        public Color FillColor = Color.white;
    }
}

namespace ThisOtherThing.UI.Shapes
{
    [Serializable]
    public class ArcProperties
    {
        public float Length = 1f;
    }

    public abstract class ShapeGraphic : MaskableGraphic
    {
        public ShapeProperties ShapeProperties = new ShapeProperties();
        public Sprite Sprite;

        public void ForceMeshUpdate() { }
    }

    public class Ellipse : ShapeGraphic { }

    public class Polygon : ShapeGraphic { }

    public class Arc : ShapeGraphic
    {
        public ArcProperties ArcProperties = new ArcProperties();
    }
}
