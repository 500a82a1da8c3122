// Stand-in for Unity Standard Assets' Blur image effect: keeps its settings; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : MonoBehaviour
    {
        public int iterations;
        public float blurSpread;
    }
}
