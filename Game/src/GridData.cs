using UnityEngine;

/// <summary>
/// Mutable per-cell state: processing and eat flags, a hit id and HP.
/// </summary>
public class GridData
{
    public bool hasProcessThingsAround;
    public int hitID;
    public bool hasChangedByEat;
    public int HP;
}
