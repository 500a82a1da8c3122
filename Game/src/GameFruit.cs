/*
 * Tracks the gifts of a fruit stage: how many are on screen, collected and still owed, plus a step
 * countdown that periodically allows one extra. ResetFruitData seeds these from the playing stage
 * data, CountDownSpecialDropDown ticks the countdown, and CanGetFruit decides whether a gift may
 * spawn.
 */
using UnityEngine;

public class GameFruit
{
	public int giftCount;     //掉落屏幕的礼物数量

	private int m_hasCollectGiftCount;

	private int m_needCreateGiftCount;

	private bool m_isCreateGiftByStep;

	private int m_generateGiftCountDown;

	public GameFruit()
	{
		
	}

	public void ResetFruitData()
	{
		StageData data = GameLogic.Singleton.PlayingStageData;
		if (data.IsFruitStage())
		{
			this.giftCount = 0;
			this.m_hasCollectGiftCount = 0;
			this.m_needCreateGiftCount = 0;
            // A GiftCreateSpace of zero or less falls back to a gap of 9 steps.
            this.m_generateGiftCountDown = data.GiftCreateSpace > 0 ? data.GiftCreateSpace : 9;

            //默认需要创建这么多个水果
            this.m_needCreateGiftCount = data.GiftInitCount;

            //创建水果不能为负数
            if (m_needCreateGiftCount < 0)
                m_needCreateGiftCount = 0;

            //创建水果完成
            this.m_isCreateGiftByStep = false;
		}

	}

	/*
	 * 增加一个水果，同时减少待创建的水果数量
	 */
	public void AddFixedupFruit()
	{

			this.giftCount++;
			if (this.m_needCreateGiftCount > 0)
			{
				this.m_needCreateGiftCount--;
			}

	}

	/*
	 * 吃掉了水果
	 */
	public void Eat()
	{
		// Moves one gift from on screen to collected, so their sum stays what CanGetFruit compares
		// against GiftTotalCount.
		this.giftCount--;
        this.m_hasCollectGiftCount++;
	}

	public void CountDownSpecialDropDown()
	{
		if (this.m_generateGiftCountDown > 0)
		{
			this.m_generateGiftCountDown--;
			if (this.m_generateGiftCountDown == 0)
			{
				// On reaching zero, the flag is raised and the countdown restarts with the same
				// gap.
				this.m_isCreateGiftByStep = true;
				StageData data = GameLogic.Singleton.PlayingStageData;
				m_generateGiftCountDown = data.GiftCreateSpace > 0 ? data.GiftCreateSpace : 9;
			}
		}
	}

	public bool CanGetFruit(out int fruitIndex)
	{
		fruitIndex = -1;
		StageData data = GameLogic.Singleton.PlayingStageData;
		///存在数量限制
		if (this.giftCount + this.m_hasCollectGiftCount < data.GiftTotalCount)
		{
			//满足屏幕最小数量
			if (data.GiftMinInScreen > 0 && data.GiftMinInScreen > this.giftCount + this.m_needCreateGiftCount)
			{
				// Example: minimum 3, one on screen, none owed gives 2 owed.
				this.m_needCreateGiftCount = data.GiftMinInScreen - this.giftCount;
			}

			//必须得创建
			if (this.m_needCreateGiftCount > 0)
			{
				fruitIndex = RandomIndex();
				this.m_needCreateGiftCount--;//创建水果完成

				return true;
			}

			//按固定距离创建
			if (this.m_isCreateGiftByStep)
			{
				// The flag is cleared even when the maximum check below fails, so that step's
				// chance is lost.
				this.m_isCreateGiftByStep = false;	//创建水果完成

				//小于最大数量为上限
				if (this.giftCount + 1 <= data.GiftMaxInScreen)
				{
					fruitIndex = RandomIndex();

					return true;
				}
			}
		}

		return false;
	}

	public int RandomIndex()
	{
		//水果将固定出生在水果元素位置
        return 1;
	}
}
