using UnityEngine;

/// <summary>
/// A countdown number shown on the map; MapController only names it as a return type.
/// </summary>
public class TimeNumber3D : MonoBehaviour
{
}
