// Stand-in for Unity Standard Assets' Twirl image effect: keeps its settings; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Twirl : MonoBehaviour
    {
        public Vector2 radius;
        public float angle;
        public Vector2 center;
        public Shader shader;
    }
}
