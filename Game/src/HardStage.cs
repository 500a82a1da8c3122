/*
 * Pairs a stage number with a rewards list.
 */
using UnityEngine;

public class HardStage
{
    public int StageNum;
    public GameRewards Rewards;
}
