// Stand-in for Unity's TextMesh: keeps its text and colour; draws nothing.
using System;

namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }
}
