/*
 * Records a grid position and the time its flash started.
 */
using UnityEngine;

class ShowingGridFlash
{
    public Position pos;
    public float startTime;
}
