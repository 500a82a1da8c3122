// Stand-in for NGUI's UIAtlas: the atlas it forwards to and its material.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    public UIAtlas replacement;
    public Material spriteMaterial;
}
