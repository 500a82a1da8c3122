/*
 * Tracks the energy meter that bombs fill during a level and spends it to place pieces on the
 * board. BombExplode counts each bomb position once per step: it adds table-driven energy to the
 * internal total at once, and the UI counter catches up when the energy flight lands.
 * FinishAddEnergy runs at the end of a step and works out a percentage bonus from multi-bomb,
 * early-stage and failure tiers, which is only applied once no energy is still in flight. Update
 * then waits until the board is idle before CheckEnergy spends 100 per piece through
 * EnergyFullEffect. InitSingleton loads the configuration once, and InitLogic resets state for
 * each level.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//处理爆炸物的能量
public class GameEnergy {
    /// <summary>
    /// Set in InitSingleton, not in the constructor.
    /// </summary>
    public static GameEnergy Singleton;
    int m_curEnergy;
    int m_curStepEnergy;
    /// <summary>
    /// Bonus computed at the end of a step and held until every energy flight has landed.
    /// </summary>
    int m_curStepPlusEnergy;
    /// <summary>
    /// Bonus percentage for the current step. BombExplode keeps the highest per-bomb value, and
    /// FinishAddEnergy adds the extras to it.
    /// </summary>
    int m_multiBombEnergyPlus;
    int m_bombCount;
    /// <summary>
    /// Bomb positions already counted this step; cleared in FinishAddEnergy.
    /// </summary>
    List<Position> m_bombList = new List<Position>();
    int m_failTime;
    bool m_level4FirstEnergyFull;

    /// <summary>
    /// Energy flights not yet landed. The bonus and the full check both wait until this reaches 0.
    /// </summary>
    int m_flyingEnergy;
    UIGameHead m_gameHead;
    Animator m_energyAni;

    public struct FailPlus
    {
        public int failTime;
        public int plus;
    }
    /// <summary>
    /// Failure tiers per stage. The search in FinishAddEnergy expects each array to be sorted by
    /// ascending failTime.
    /// </summary>
    Dictionary<int, FailPlus[]> m_failPlus = new Dictionary<int, FailPlus[]>();
    bool readyCheckEnergyFull;
    public bool IsEnergyFull;
    public bool MilkShootSignal;
    TGameFlow m_lastGameFlow;

    BlockArea m_blockArea;

    public GameEnergy()
	{
	}
	
	public void InitSingleton(BlockArea blockArea)
	{
	    m_blockArea = blockArea;
        Singleton = this;
        // Each row holds a stage followed by "fail,plus" pairs separated by '|'; "3,10|5,20" gives
        // tiers (3,10) and (5,20). Dictionary.Add throws if a stage repeats.
        CapsConfig.LoadConfigFile("BombEnergyPlus", (string[] values) =>
            {
                int playStage = int.Parse(values[0]);
                string[] failPlusStrings = values[1].Split('|');
                FailPlus[] failPluses = new FailPlus[failPlusStrings.Length];

                for(int i = 0; i < failPlusStrings.Length; i++) 
                {
                    string[] failItem = failPlusStrings[i].Split(',');
                    failPluses[i].failTime = int.Parse(failItem[0]);
                    failPluses[i].plus = int.Parse(failItem[1]);
                }
                
                m_failPlus.Add(playStage, failPluses);
            }, null);
	}
	
	public void InitLogic()
	{
		m_curEnergy = 0;
		m_curStepEnergy = 0;
		m_multiBombEnergyPlus = 0;
	    m_level4FirstEnergyFull = false;
		m_bombList.Clear();
		
		// Requires the UIGameHead window to exist, since the energy animator comes from it.
		m_gameHead = UIWindowManager.Singleton.GetUIWindow<UIGameHead> ();
		m_energyAni = m_gameHead.GetEnergyAni();
		m_energyAni.SetInteger("state", 0);
        m_energyAni.SetBool("full", false);
        m_flyingEnergy = 0;
		m_curStepPlusEnergy = 0;
	    IsEnergyFull = false;
        MilkShootSignal = false;
	}
	
	public void Update()
	{
		// The check runs once, and only when nothing is flying, no milk shot is pending, the board
		// has stopped dropping and eating, and transporter moves are done. The flag is cleared
		// after the check.
		if (m_flyingEnergy == 0 && readyCheckEnergyFull && EnergyAnimController.IsReady && !MilkShootSignal
                && !m_blockArea.HasDropingOrEating() && !m_blockArea.CheckLimit()
                && GameTransporter.Singleton.IsAutoProtalMoveEnd() 
			)
		{
			CheckEnergy();
			readyCheckEnergyFull = false;
		}
	}
    
    public void SetFailTime(int failTime)
    {
        m_failTime = failTime;
    }
	
	//炸弹能量
	public void BombExplode(Position p, TBlockColor color)
	{
		// A position that has already exploded this step adds nothing.
		foreach(var item in m_bombList)
		{
			if(item == p)
			{
				return;
			}
		}
		m_bombList.Add(p);
		
		int bombColorIndex = color - TBlockColor.Bomb1; //0,1,2,3
		// Indexed by the stage's energy level, then by bomb type from 0 to 3.
		int plus = CustomConfig.BombEnergyPlus[GlobalVars.CurStageData.EnergyLevel][bombColorIndex];
        if (plus > m_multiBombEnergyPlus)
        {
            m_multiBombEnergyPlus = plus;
        }
        
		// Counted before the flight starts, so the bonus and the full check wait for it.
		m_flyingEnergy ++;
		int add = AddEnergy(color);
		
		GameEffect.Instance.EnergyGetEffect(p.x, p.y,
		                                    m_gameHead, () =>
		{
	        GetEnergyParticleFlyToDestination(add);
			m_flyingEnergy--;
			// The internal total grew in AddEnergy, while the UI counter only grows here, on
			// landing.
			m_gameHead.currentEnergy += add;

			CheckLastFlyEnergy();
			CheckEnergyFullState();
		});
		m_bombCount++;
	}

	private int AddEnergy(TBlockColor color)
    {
        int bombColorIndex = color - TBlockColor.Bomb1; //0,1,2,3
        int toAdd = CustomConfig.BombEnergy[GameLogic.Singleton.PlayingStageData.EnergyLevel][bombColorIndex];
        m_curStepEnergy += toAdd;
        m_curEnergy += toAdd;
        return toAdd;
	}

	//当消除结束
	public void FinishAddEnergy()
	{
		if (m_bombCount == 0)
        {
			return;
		}
        // A single bomb gets no multi-bomb percentage; the extras below can still apply.
        if (m_bombCount <= 1)
        {
            m_multiBombEnergyPlus = 0;
        }
        // Index 0 is the highest eligible stage, index 1 the step-limit threshold, and index 2 the
        // percentage added.
        if (GlobalVars.CurStageNum <= CustomConfig.BombEnergyExtraPlus[0]
            && GameLogic.Singleton.PlayingStageData.StepLimit < CustomConfig.BombEnergyExtraPlus[1])
        {
            m_multiBombEnergyPlus += CustomConfig.BombEnergyExtraPlus[2];
        }
        if (m_failPlus.ContainsKey(GlobalVars.CurStageNum))
        {
            var failPluses = m_failPlus[GlobalVars.CurStageNum];
            if (m_failTime >= failPluses[0].failTime)
            {
                int i = 0;
                // Finds the last tier whose failTime has been reached; for example, with tiers at 3
                // and 5 and 4 failures, the tier at 3 is chosen.
                for (; i + 1 < failPluses.Length && failPluses[i + 1].failTime <= m_failTime; i++){}
                if (i >= failPluses.Length)
                {
                    i = failPluses.Length - 1;
                }
                m_multiBombEnergyPlus += failPluses[i].plus;
            }
        }
        
        // 60 energy this step with a 25 percent bonus gives (int)(60*0.25) = 15 extra.
        if (m_multiBombEnergyPlus > 0)
        {
            float pluscoef = m_multiBombEnergyPlus / 100.0f;
            m_curStepPlusEnergy = (int) (m_curStepEnergy * pluscoef);
        }
        // The bonus is applied now if nothing is flying; otherwise the last landing callback
        // applies it.
        CheckLastFlyEnergy();
        
		m_curStepEnergy = 0;
		m_bombList.Clear();
        m_multiBombEnergyPlus = 0;
        m_bombCount = 0;
	}

	/// <summary>
	/// When no flight is left, this folds the held bonus into both counters. It then sets the flag
	/// for Update once energy reaches 100.
	/// </summary>
	private void CheckLastFlyEnergy()
    {
        if (m_flyingEnergy == 0 && m_curStepPlusEnergy > 0)
        {
            m_curEnergy += m_curStepPlusEnergy;
            m_gameHead.currentEnergy += m_curStepPlusEnergy;

            m_curStepEnergy = 0;
            m_curStepPlusEnergy = 0;
            CheckEnergyFullState();
        }
        if (m_flyingEnergy == 0 && m_curEnergy >= 100)
        {
            readyCheckEnergyFull = true;
        }
        }

    private void CheckEnergyFullState()
    {
        // The full state is only shown while the game flow is playing.
        if (m_curEnergy >= 100 && GameLogic.Singleton.IsPlayingGameFlow())
        {
            m_energyAni.SetBool("full", true);
            IsEnergyFull = true;
            Util.PlaySound("16EnergyFull");
        }

    }

    bool CheckEnergy()
	{
        bool reAddEnergy = false;
		if (m_curEnergy >= 100)
		{
            Position target;
            // On stage 4 the first fill per InitLogic goes to cell (5, 8); later fills ask
            // GameLogic for a cell.
            if (GlobalVars.CurStageNum == 4 && !m_level4FirstEnergyFull)
            {
                m_level4FirstEnergyFull = true;

                target = new Position(5, 8);
            }
            else
            {
                target = GameLogic.Singleton.GetEnergyFullPosition();
            }

            // 100 energy is spent per piece placed; leftover energy carries over, and the callback
            // repeats the check so several pieces can follow one another. With no cell for the
            // piece the meter stays full.
		    if (target.IsAvailable())
		    {
                m_curEnergy -= 100;
                reAddEnergy = true;
			    GameEffect.Instance.EnergyFullEffect(target.x, target.y,
			                         m_gameHead, () => { 
				    if (!CheckEnergy())
                    {
                        IsEnergyFull = false;
                    }
			    });
		    }
		}
		// The UI is forced to the spent-down total so it matches after each 100 is deducted.
		m_gameHead.ForceSetEnergy(m_curEnergy);
		m_gameHead.RefreshEnergy();
		if (m_curEnergy < 100)
		{
			m_energyAni.SetBool("full", false);
			m_energyAni.SetInteger("state", 0);
		}
        return reAddEnergy;
	}

    public void GetEnergyParticleFlyToDestination(int add)
    {
        // Gains above 40 use animation state 2; a gain of exactly 40 still uses state 1.
        if (add > 40)
        {
            m_energyAni.SetInteger("state", 2);
        }
        else
        {
            m_energyAni.SetInteger("state", 1);
        }
        m_gameHead.RefreshEnergy();
    }
}
