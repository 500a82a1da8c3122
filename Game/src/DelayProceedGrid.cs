/*
 * A plain record for a grid cell whose processing is put off: its x and y position, its color, the
 * time it starts, two processing flags and an optional block.
 */
using UnityEngine;

public class DelayProceedGrid
{
    public int x;
    public int y;
    public TBlockColor color;
    public float startTime;

    public bool bProceeThingsAround;
    public bool bProceeSelfGrown;

    public CapBlock block;

    public DelayProceedGrid()
    {

    }

    /// <summary>
    /// Copies the position's coordinates into x and y; startTime, both flags and block keep their
    /// default values.
    /// </summary>
    public DelayProceedGrid(Position pos, TBlockColor color)
    {
        x = pos.x;
        y = pos.y;
        this.color = color;
    }
}
