/*
 * Data-only structs for character layout, mesh vertex arrays and text metrics. They contain no
 * logic, and each array in TMPro_MeshInfo stays null until it is assigned.
 */
using UnityEngine;

namespace TMPro
{
    public struct TMPro_CharacterInfo
    {
        public char character;
        /// <summary>
        /// These counters and indices are stored as short, so none can go above 32767.
        /// </summary>
        public short lineNumber;
        public short charNumber;
        public short index;
        public short vertexIndex;
        public Vector3 bottomLeft;
        public Vector3 topRight;
        public float topLine;
        public float baseLine;
        public float bottomLine;
        public float aspectRatio;
        public float scale;
        public Color32 color;
        public FontStyles style;
        /// <summary>
        /// A newly created struct has this set to false.
        /// </summary>
        public bool isVisible;
    }

    public struct TMPro_MeshInfo
    {
        public Vector3[] vertices;
        public Vector2[] uv0s;
        public Vector2[] uv2s;
        public Color32[] vertexColors;
        public Vector3[] normals;
        public Vector4[] tangents;
    }

    public struct TMPro_TextMetrics
    {
        public int characterCount;
        public int wordCount;
        public int spaceCount;
        public int lineCount;
        public Rect textRect;
    }
}
