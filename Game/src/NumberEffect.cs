/*
 * Pools on-screen damage numbers: ShowingNumberEffect objects move between a free list and a
 * showing list and are reused instead of rebuilt. InitSingleton must run first, because it finds
 * the template object that InitRes and AddNumber pass to Init. Update then returns finished
 * effects to the free list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NumberEffect
{
	private LinkedList<ShowingNumberEffect> m_freeNumberList = new LinkedList<ShowingNumberEffect>();
	private LinkedList<ShowingNumberEffect> m_showingNumberEffectList = new LinkedList<ShowingNumberEffect>();

	private GameObject m_numInstance;

	private float m_lastAddHurtNumberTime;
	private int m_hurtNumXOffSet;

	public NumberEffect()
	{
	}

	public void InitSingleton()
	{
		m_numInstance = GameState.Instance.GameArea.transform.FindChild("CapsPool/NumberInstance").gameObject;
		m_numInstance.SetActive(false);

	}

	public void InitRes()
	{
		if (m_freeNumberList.Count == 0)
		{
			// Fills the pool with five effects, only when it is empty.
			for (int i = 0; i < 5; i++)
			{
				ShowingNumberEffect effect;
				effect = new ShowingNumberEffect();
				effect.Init(m_numInstance);
				effect.SetFree();
				m_freeNumberList.AddLast(effect);
			}
		}
	}

	private void AddNumber(int number, int x, int y, TBlockColor color)
	{
		if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge)
		{
			return;
		}

		ShowingNumberEffect showEffect;
		if (m_freeNumberList.Count == 0)
		{
			showEffect = new ShowingNumberEffect();
			showEffect.Init(m_numInstance);
		}
		else
		{
			showEffect = m_freeNumberList.Last.Value;
			m_freeNumberList.RemoveLast();
		}
		showEffect.SetNumber(number, x, y, color);
		m_showingNumberEffectList.AddLast(showEffect);
	}

	public void ReleaseAll()
	{
		foreach (ShowingNumberEffect effect in m_showingNumberEffectList)
		{
			effect.SetFree();
			m_freeNumberList.AddLast(effect);
		}
		m_showingNumberEffectList.Clear();
	}

	public void Update()
	{
		if (m_showingNumberEffectList.Count > 0)
		{
			LinkedListNode<ShowingNumberEffect> current = m_showingNumberEffectList.First;
			LinkedListNode<ShowingNumberEffect> last = m_showingNumberEffectList.Last;
			// Visits every node except the last, saving Next before a finished node is removed;
			// the last node is checked after the loop.
			while (current != last)
			{
				LinkedListNode<ShowingNumberEffect> next;
				if (current.Value.IsEnd())
				{
					next = current.Next;
					current.Value.SetFree();
					m_freeNumberList.AddLast(current.Value);
					m_showingNumberEffectList.Remove(current.Value);
					current = next;
				}
				else
				{
					current = current.Next;
				}
			}
			//Process last
			if (last.Value.IsEnd())
			{
				last.Value.SetFree();
				m_freeNumberList.AddLast(last.Value);
				m_showingNumberEffectList.Remove(last.Value);
			}
		}
	}

	public void AddNumber(int number, TBlockColor color)
	{
		// A number added within 2 seconds of the previous one is shifted 30 units right, so three
		// quick hits appear at x 130, 160 and 190; after a pause the offset returns to 0.
		if (Timer.GetGameTimeSinceStartUp() - m_lastAddHurtNumberTime < 2)
		{
			m_hurtNumXOffSet += 30;
		}
		else
		{
			m_hurtNumXOffSet = 0;
		}

		m_lastAddHurtNumberTime = Timer.GetGameTimeSinceStartUp();

		// At most 10 numbers are shown at once; when that many are showing, the new number is
		// dropped and the offset is reset.
		if (m_showingNumberEffectList.Count < 10)
		{
			AddNumber(number, 130 + m_hurtNumXOffSet, 130, color);
		}
		else
		{
			m_hurtNumXOffSet = 0;
		}
	}
}
