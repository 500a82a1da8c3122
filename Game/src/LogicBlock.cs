/*
 * Board logic for a single block: its colour, special kind, hit points, cage-ice and sand layers,
 * and a BlockState that drives dropping and eating. Each block reports to its owning BlockArea, so
 * that the area's dropping and eating counters, time-bomb and nut tallies, and eaten-colour
 * statistics follow the block's state changes. Predicate methods classify the block for swapping,
 * dropping, colour clearing, bomb generation and reshuffling. The visual hooks do nothing here and
 * are virtual so derived classes can override them.
 */
using System.Collections.Generic;
using UnityEngine;

public class LogicBlock
{
	public BlockArea m_myArea;

	public TBlockColor color;

	public int Hp = 1;

	public float m_eatStartTime = 0;

	public bool m_bEatByGenSpecial = false;

	public TSpecialBlock special;

	public TCageIce cageIce;

	public TSand sand;

	public float EatDuration;

	public Position droppingFrom;

	public float DropingStartTime;

	public int x_move;

	public int y_move;

	public bool IsCollectBlock;

	public bool isBombExplode = false;

	public bool isPlaneExplode = false;

	public int GiftIndex;

	public Position eatLinePos = new Position();

	public bool Exploded = false;

	public bool PlayEatEffectImmediately = false;

	public bool EatProgressAdded = false;

	protected bool m_isEatAniPlayed = false;

	public bool EatEffectPlayed = false;

	public bool isDropping = false;

	protected BlockState m_curState;

	private bool m_isAutoMoveEnd = false;

	public LogicBlock(BlockArea blockArea)
	{
		m_myArea = blockArea;
	}

	/// <summary>
	/// m_myArea is assigned after DeepCopy, so the new block reports to blockArea and not to the
	/// source block's area.
	/// </summary>
	public LogicBlock(LogicBlock copy, BlockArea blockArea)
	{
		DeepCopy(copy);
		m_myArea = blockArea;
	}

	public BlockState CurState
	{
		get
		{
			return m_curState;
		}
		set
		{
			m_curState = value;
		}
	}
	public bool IsAutoMoveEnd
	{
		get
		{
			return m_isAutoMoveEnd;
		}
		set
		{
			m_isAutoMoveEnd = value;
		}
	}

	public void DeepCopy(LogicBlock copy)
	{
		color = copy.color;
		Hp = copy.Hp;

		m_eatStartTime = copy.m_eatStartTime;
		m_bEatByGenSpecial = copy.m_bEatByGenSpecial;
		special = copy.special;
		EatDuration = copy.EatDuration;
		droppingFrom = copy.droppingFrom;
		DropingStartTime = copy.DropingStartTime;
		IsAutoMoveEnd = copy.IsAutoMoveEnd;
		x_move = copy.x_move;
		y_move = copy.y_move;
		IsCollectBlock = copy.IsCollectBlock;
		isBombExplode = copy.isBombExplode;
		isPlaneExplode = copy.isPlaneExplode;
		GiftIndex = copy.GiftIndex;
		eatLinePos = copy.eatLinePos;
		Exploded = copy.Exploded;
		PlayEatEffectImmediately = copy.PlayEatEffectImmediately;
		EatProgressAdded = copy.EatProgressAdded;
		m_isEatAniPlayed = copy.m_isEatAniPlayed;
		m_curState = copy.m_curState;
		cageIce = copy.cageIce;
		sand = copy.sand;
	}

	/// <summary>
	/// A block in a locked cell becomes Locked, but a block that is already Eating keeps that
	/// state.
	/// </summary>
	public void InitLockState(StageData stageData, int x, int y)
	{
		if (m_curState != BlockState.Eating)
		{
			if (stageData.IsLocked(x, y))
			{
				m_curState = BlockState.Locked;
			}
		}
	}

	/// <summary>
	/// The dropping check runs before m_curState is cleared, while the old state is still visible,
	/// so the area's dropping counter drops by one only for a block that was dropping. Hp and
	/// colour are left unchanged.
	/// </summary>
	public virtual void Reset()
	{
		if (IsDroping())
		{
			m_myArea.ChangeDroppingCount(-1);
		}

		x_move = 0;
		y_move = 0;
		m_bEatByGenSpecial = false;
		isPlaneExplode = false;
		special = TSpecialBlock.Normal;

		m_curState = BlockState.None;
		m_isAutoMoveEnd = false;
		m_eatStartTime = 0;
		isBombExplode = false;
		Exploded = false;
		cageIce = TCageIce.None;
		sand = TSand.None;
	}

	public virtual void Eat(float delay = 0.0f)
	{
		// Eating an already-eating block never restarts it; the start time can only move earlier.
		// For example, with start 5.0, time now 3.0 and delay 1.0, the new start is 4.0; a request
		// giving 6.0 leaves 5.0.
		if (IsEating())
		{
			if (m_eatStartTime > m_myArea.GetGameTimeSinceStartUp() + delay)
			{
				m_eatStartTime = m_myArea.GetGameTimeSinceStartUp() + delay;
			}
			return;
		}
		else
		{
			// A block that starts eating while it drops is removed from the area's dropping count
			// first.
			if (IsDroping())
			{
				m_myArea.ChangeDroppingCount(-1);
			}
		}

		if (special == TSpecialBlock.TimeBomb)
		{
			m_myArea.TimeBombCount--;
		}

		// 减少坚果
		if (color == TBlockColor.Nut1 && Hp == 0)
		{
			// The tally falls only for a Nut1 block whose Hp has reached 0.
			m_myArea.NutCount--;
		}

		CurState = BlockState.Eating;
		m_eatStartTime = m_myArea.GetGameTimeSinceStartUp() + delay;
		m_myArea.ChangeEatingCount(1);

		// Colour statistics are skipped after the game ends and for uncoloured blocks. RandomBox
		// and Rune extras are skipped during end-of-level step rewarding and end-of-game special
		// eating.
		TGameFlow gameFlow = m_myArea.GetGameFlow();

		if (gameFlow != TGameFlow.EGameState_End && color != TBlockColor.None)
		{
			m_myArea.AddEatBlock(color);
		}

		if (gameFlow != TGameFlow.EGameState_EndStepRewarding && gameFlow != TGameFlow.EGameState_EndEatingSpecial)
		{
			switch (special)
			{
				case TSpecialBlock.RandomBox:
					m_myArea.AddEatBlock(TBlockColor.RandomBox);
					break;

				case TSpecialBlock.Rune:
					// Shifts the colour into the rune range: colour value 1 gives Rune1, value 2
					// gives the next rune, and so on.
					m_myArea.AddEatBlock((TBlockColor)((int)TBlockColor.Rune1 + ((int)color - 1)));
					break;
				default:
					break;
			}
		}
	}

	public bool IsEating()
	{
		return (m_curState == BlockState.Eating);
	}

	public bool IsDroping()
	{
		// Moving and MovingEnd count as dropping, and so does a block whose auto-move has ended,
		// unless it is Locked.
		return (m_curState == BlockState.Moving || m_curState == BlockState.MovingEnd || (IsAutoMoveEnd && m_curState != BlockState.Locked));
	}

	public bool IsDropdownable()
	{
		if (IsNest())
		{
			return false;
		}

		// Apart from nests, Normal and MovingEnd blocks may fall, as may an auto-moved block that
		// is not Locked.
		return (m_curState == BlockState.Normal || m_curState == BlockState.MovingEnd || (IsAutoMoveEnd && m_curState != BlockState.Locked));
	}

	/// <summary>
	/// Relies on enum order: every bomb colour lies in the range from Bomb1 to Bomb4.
	/// </summary>
	public bool IsBomb()
	{
		return (((int)color >= (int)TBlockColor.Bomb1) && ((int)color <= (int)TBlockColor.Bomb4));
	}

	public bool IsBombOrRainbow()
	{
		return IsBomb() || (color == TBlockColor.EatAColor);
	}

	public bool IsNest()
	{
		// A nest colour counts as a nest only while no cage ice or sand covers it.
		return !HasSpecialLayer() && ((int)color >= (int)TBlockColor.Nest1) && ((int)color <= (int)TBlockColor.Nest6);
	}

	public bool IsNormalBlock()
	{
		// Plain blocks have no special and a colour strictly between None and Fruit. Layers are
		// ignored here, unlike IsNormalBlockNoSpecialState.
		return ((special == TSpecialBlock.Normal) && ((int)color > (int)TBlockColor.None) && ((int)color < (int)TBlockColor.Fruit));
	}

	public bool IsNormalBlockNoSpecialState()
	{
		return !HasSpecialLayer() && ((special == TSpecialBlock.Normal) && ((int)color > (int)TBlockColor.None) && ((int)color < (int)TBlockColor.Fruit));
	}

	public bool IsEatAColorExchange()
	{
		return IsNormalBlock() || IsNut();
	}

	public bool HasSpecialLayer()
	{
		return cageIce != TCageIce.None || sand != TSand.None;
	}

	public bool IsExchangeBlock()
	{
		// Any block under cage ice or sand is refused first; plain colours, bombs, nuts, Fruit and
		// EatAColor can then be swapped.
		if (HasSpecialLayer())
		{
			return false;
		}
		if (IsNormalBlock() || IsBomb() || IsNut())
		{
			return true;
		}
		if (color == TBlockColor.Fruit || color == TBlockColor.EatAColor)
		{
			return true;
		}
		return false;
	}

	public bool IsNut()
	{
		return color == TBlockColor.Nut1 || color == TBlockColor.Nut2;
	}

	public bool IsSand()
	{
		return color == TBlockColor.SandBlock || sand != TSand.None;
	}

	public bool IsSandOrJewel()
	{
		return color == TBlockColor.SandBlock || color == TBlockColor.SandJewel || sand != TSand.None;
	}

	public bool IsClearThingsAround()
	{
		return IsBombOrRainbow() || IsSand();
	}

	public virtual void RefreshBlockSprite(bool refreshCollectIndex = true)
	{
	}

	public virtual void SetDepthByPosition(int y)
	{

	}

	public virtual void SetBlockPos(Vector3 pos)
	{

	}

	public virtual void ChangeColor(TBlockColor color)
	{
		this.color = color;
	}

	/// <summary>
	/// The hp default of -9999 means "keep the current Hp" in Change. This overload also resets the
	/// special to Normal and removes cage ice and sand.
	/// </summary>
	public virtual void ChangeColor(TBlockColor color, int hp = -9999)
	{
		ChangeSpecial(TSpecialBlock.Normal, color, hp);
	}

	public void ChangeSpecial(TSpecialBlock special, TBlockColor color, int hp = -9999)
	{
		Change(special, color, hp, TCageIce.None, TSand.None);
	}

	public void Change(StageBlock stageBlock)
	{
		Change(stageBlock.Special, stageBlock.BlockColor, stageBlock.Hp, stageBlock.CageIce, stageBlock.Sand);
	}

	/// <summary>
	/// Special, colour and both layers are overwritten unconditionally; Hp is overwritten only when
	/// hp is not -9999. For example, a block with Hp 2 keeps 2 when -9999 is passed.
	/// </summary>
	public virtual void Change(TSpecialBlock special, TBlockColor color, int hp, TCageIce cageIce, TSand sand)
	{
		this.special = special;
		this.color = color;
		this.cageIce = cageIce;
		this.sand = sand;
		if (hp != -9999)
		{
			Hp = hp;
		}
	}

	public virtual void ChangeHP(int hp)
	{
		if (hp != -9999)
		{
			Hp = hp;
		}
	}

	public virtual void SetBaseDepth(int depth)
	{

	}

	/// <summary>
	/// The first matching goal sets the flag: a Normal block of the goal colour, a TimeBomb special
	/// for a TimeBomb goal, or any Rune special for a Rune1..Rune6 goal. Null goals are skipped,
	/// and an empty list leaves the flag false.
	/// </summary>
	public void RefreshCollectFlag(List<CollectData> listToCollects)
	{
		IsCollectBlock = false;

		for (int i = 0; i < listToCollects.Count; i++)
		{
			CollectData collect = listToCollects[i];
			if (collect == null)
			{
				continue;
			}
			if (collect.BlockColor == color && special == TSpecialBlock.Normal)
			{
				IsCollectBlock = true;
				return;
			}
			else if (collect.BlockColor == TBlockColor.TimeBomb && special == TSpecialBlock.TimeBomb)
			{
				IsCollectBlock = true;
				return;
			}
			else if (collect.BlockColor >= TBlockColor.Rune1 && collect.BlockColor <= TBlockColor.Rune6 && special == TSpecialBlock.Rune)
			{
				IsCollectBlock = true;
				return;
			}
		}
	}

	/// <summary>
	/// Sand-covered blocks, and blocks that are not Eating, Normal or Locked, report None, so
	/// moving blocks take no part in colour matching.
	/// </summary>
	public TBlockColor GetBlockColor()
	{
		if (sand != TSand.None)
		{
			return TBlockColor.None;
		}
		if (m_curState == BlockState.Eating || m_curState == BlockState.Normal || m_curState == BlockState.Locked)
		{
			return color;
		}
		return TBlockColor.None;
	}

	public virtual void CreateShadowObj()
	{
	}

	/// <summary>
	/// Runs once per block; a zero EatDuration falls back to the configured EatTime, and a duration
	/// set earlier is kept.
	/// </summary>
	public virtual void PlayEatAnim()
	{
		if (m_isEatAniPlayed == false)
		{
			m_isEatAniPlayed = true;
			if (EatDuration == 0)
			{
				EatDuration = CapsConfig.Instance.EatTime;
			}
		}
	}

	public virtual void PlayAnim(BlockAnimState anim)
	{
	}

	/// <summary>
	/// Null-safe comparison of colour and special only; Hp and layers are ignored. One null and one
	/// non-null argument gives false.
	/// </summary>
	public static bool Compare(LogicBlock b1, LogicBlock b2)
	{
		if (b1 == null && b2 == null)
		{
			return true;
		}
		else if (b1 != null && b2 != null)
		{
			return (b1.color == b2.color && b1.special == b2.special);
		}
		return false;
	}

	public bool CanGenerateBomb()
	{
		// Blocks with a layer never spawn bombs. Normal and TimeBomb blocks can, and Plane blocks
		// only while they are being eaten.
		if (sand != TSand.None || cageIce != TCageIce.None)
		{
			return false;
		}
		return (special == TSpecialBlock.Normal || (special == TSpecialBlock.Plane && IsEating()) || special == TSpecialBlock.TimeBomb);
	}

	/// <summary>
	/// Only Normal-state blocks with no special qualify, and only if they are not nuts, nests,
	/// sand, caged, Fruit or Step.
	/// </summary>
	public bool CanAutoResort()
	{
		if (m_curState != BlockState.Normal)
		{
			return false;
		}
		if (special != TSpecialBlock.Normal)
		{
			return false;
		}
		if (IsNut())
		{
			return false;
		}
		if (IsNest())
		{
			return false;
		}
		if (IsSand())
		{
			return false;
		}
		if (cageIce != TCageIce.None)
		{
			return false;
		}
		if (color == TBlockColor.Fruit || color == TBlockColor.Step)
		{
			return false;
		}
		return true;
	}
}
