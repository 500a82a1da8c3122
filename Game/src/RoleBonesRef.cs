/*
 * Holds an array of bone transforms assigned on the component.
 */
using UnityEngine;

[AddComponentMenu("Game/RoleBonesRef")]
public class RoleBonesRef : MonoBehaviour
{
    public Transform[] bonesRef;
}
