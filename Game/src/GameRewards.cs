/*
 * Holds a list of reward entries. The copy constructor makes a new list and a new RewardValue for
 * each entry, so adding to or removing from the copy's list leaves the source list unchanged.
 */
using System;
using System.Collections.Generic;

public class GameRewards
{
    public GameRewards()
    {
        this.Items = new List<GameRewards.RewardValue>();
    }
    /// <summary>
    /// Both copy and copy.Items are read without checks, so a null for either throws.
    /// </summary>
    public GameRewards(GameRewards copy) {
        this.Items = new List<GameRewards.RewardValue>();
        for (int i = 0; i < copy.Items.Count; i++) {
            this.Items.Add(new GameRewards.RewardValue(copy.Items[i])); 
        }

    }

    public List<RewardValue> Items { get; set; }

    public class RewardValue
    {
        public RewardValue() 
        {
        }
        /// <summary>
        /// Copies all four properties from the source entry.
        /// </summary>
        public RewardValue(RewardValue copy) 
        {
            this.Type = copy.Type;
            this.Value = copy.Value;
            this.ItemId = copy.ItemId;
            this.TimeLimit = copy.TimeLimit;
        }
        public GameRewardType Type { get; set; }
        public int Value { get; set; }
        public PurchasedItem ItemId { get; set; }
        public int TimeLimit { get; set; }
    }
}
