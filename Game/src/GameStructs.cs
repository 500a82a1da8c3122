/*
 * Declares two plain structs, a line-check outcome and a deferred action with its start time and
 * condition; being structs, both are copied on assignment.
 */
using System;

public struct CheckEatLineResult
{
    public bool result;
    public TBlockColor genColor;
    public TSpecialBlock genSpecial;
    public int genHp;
    public Position posToGenSpecial;
    public int sameColorCount;
    public int countInSameDir;
}

internal struct DelayAction
{
    public float startTime;
    public Func<bool> condition;
    public Action action;
}
