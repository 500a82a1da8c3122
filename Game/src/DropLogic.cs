/*
 * Moves blocks on the grid held by a BlockArea and animates their fall. DropDown shifts blocks
 * straight down each column, through portals and diagonally into gaps, and spawns new blocks under
 * birth cells, marking each moved block Moving and counting it. Update turns each Moving block's
 * elapsed time into a pixel offset until it reaches its cell, then marks it MovingEnd and raises
 * needProcessDropDownEnd. Two per-column arrays are rebuilt between passes: the slope lock limits
 * where diagonal drops may land, and the swap lock limits which cells CheckMoveWhenDroping allows.
 * CheckDropEnd reports rest once both counters are zero and no column is slope-locked.
 */
using UnityEngine;

public class DropLogic
{
	/// <summary>
	/// Per column, the row of the first block (from the top) still dropping or eating, or of a
	/// birth cell about to produce one; CheckPosCanDropIndirect accepts only rows above it, and 10
	/// is the reset value.
	/// </summary>
	private int[] m_slopeDropLock = new int[GameUtil.BlockCountX];
	/// <summary>
	/// Per column, the largest row index holding a dropping or eating block, or -1 when there is
	/// none.
	/// </summary>
	private int[] m_swapLock = new int[GameUtil.BlockCountX];
	/// <summary>
	/// Which upper diagonal DropDownIndirect tries first; flipped after every DropDown call that
	/// moved something, so the preferred side alternates.
	/// </summary>
	private bool m_bDropFromLeft = true;
	/// <summary>
	/// Set by UpdateSlopeLock when any column found a falling block or a ready birth cell;
	/// CheckDropEnd needs it false.
	/// </summary>
	public bool m_bSlopeLocked = false;
	/// <summary>
	/// Raised when a block reaches its cell or a slope lock value changes; in this class only
	/// ClearLogic lowers it.
	/// </summary>
	public bool needProcessDropDownEnd = false;

	/// <summary>
	/// Scratch positions reused by CheckDropping on every call.
	/// </summary>
	Position current = new Position();
	Position leftDown = new Position();
	Position rightDown = new Position();

	/// <summary>
	/// Changed through ChangeEatingCount and ChangeDroppingCount, which also stamp the change times
	/// that FixedUpdate reads.
	/// </summary>
	public int EatingBlockCount = 0;
	public int DropingBlockCount = 0;
	private float m_droppingCountChangeStartTime = 0;
	private float m_eatingCountChangeStartTime = 0;

	BlockArea m_blockArea;

	public DropLogic(BlockArea blockArea)
	{
		m_blockArea = blockArea;
	}

	/// <summary>
	/// Copies counters, lock arrays, flags and timestamps from another instance; m_blockArea and
	/// needProcessDropDownEnd are left unchanged.
	/// </summary>
	public void DeepCopy(DropLogic copy)
	{
		m_bDropFromLeft = copy.m_bDropFromLeft;
		EatingBlockCount = copy.EatingBlockCount;
		DropingBlockCount = copy.DropingBlockCount;
		for (int i = 0; i < m_slopeDropLock.Length; i++)
		{
			m_slopeDropLock[i] = copy.m_slopeDropLock[i];
		}
		m_bSlopeLocked = copy.m_bSlopeLocked;
		for (int i = 0; i < m_swapLock.Length; i++)
		{
			m_swapLock[i] = copy.m_swapLock[i];
		}
		m_droppingCountChangeStartTime = copy.m_droppingCountChangeStartTime;
		m_eatingCountChangeStartTime = copy.m_eatingCountChangeStartTime;
	}

	public void InitLogic()
	{
		for (int i = 0; i < GameUtil.BlockCountX; i++)
		{
			// Every slope lock starts at the reset value; only swap lock entry 0 is set here, the
			// rest keep their 0 default until UpdateSwapLock runs.
			m_slopeDropLock[i] = 10;
		}
		m_swapLock[0] = -1;
	}

	public void ClearLogic()
	{
		// Resets flags and counters only; lock arrays and timestamps keep their values.
		m_bSlopeLocked = false;
		needProcessDropDownEnd = false;
		DropingBlockCount = 0;
		EatingBlockCount = 0;
	}

	//把不在计算范围的block进行处理
	public void Update()
	{
		//moving Offset
		if (DropingBlockCount > 0)
		{
			LogicBlock block;
			// Each Moving block gets its offset recomputed from its droppingFrom cell to the cell
			// it now occupies.
			for (int i = m_blockArea.BlockXStart; i <= m_blockArea.BlockXEnd; i++)
			{
				for (int j = m_blockArea.BlockYStart; j <= m_blockArea.BlockYEnd; j++)
				{
					block = m_blockArea.GetBlock(i, j);
					if (block == null)
					{
						continue;
					}
					if (block.CurState == BlockState.Moving)
					{
						ProcessDropOffSet(block.droppingFrom, new Position(i, j));
					}
				}
			}
		}
	}

	public void FixedUpdate()
	{
		// 调试发现有时候出现掉落块个数不为0却没有块可掉落的情况，以下是保险处理
		if (DropingBlockCount != 0)
		{
			// Once 3 seconds of game time pass without a counter change, the counter is rebuilt by
			// a scan; the rebuild does not restamp the time, so it repeats every fixed step while
			// the count stays nonzero.
			if (m_blockArea.GetGameTimeSinceStartUp() - m_droppingCountChangeStartTime > 3f)
			{
				RefreshDropingBlockCount();
			}
		}
		if (EatingBlockCount != 0)
		{
			if (m_blockArea.GetGameTimeSinceStartUp() - m_eatingCountChangeStartTime > 3f)
			{
				RefreshEatingBlockCount();
			}
		}
	}

	/// <summary>
	/// Offsets are negative distances still to travel, and reaching zero means arrival. A straight
	/// fall covers (DropSpeed·t + DropAcc·t²) block heights: from row 2 to row 5 with height 100,
	/// DropSpeed 5, DropAcc 0, t = 0.4 gives 200 − 300 = −100, one cell short, and t = 0.6 gives 0.
	/// A diagonal move covers one cell in 1/SlideSpeed seconds on both axes.
	/// </summary>
	private void ProcessDropOffSet(Position from, Position to)
	{
		LogicBlock block = m_blockArea.GetBlock(to.x, to.y);
		float dropElapsed = m_blockArea.GetGameTimeSinceStartUp() - block.DropingStartTime;
		// Spawned blocks get start times in the future, so they keep their creation offset until
		// their turn comes.
		if (dropElapsed < 0)
		{
			return;
		}

		if (from.x != to.x)
		{
			block.x_move = (int)((to.x - from.x) * ((CapsConfig.Instance.SlideSpeed * dropElapsed) * m_blockArea.CurBlockWidth - m_blockArea.CurBlockWidth));
		}
		if (from.x - to.x == 0)
		{
			block.y_move = (int)(CapsConfig.Instance.DropSpeed * dropElapsed * m_blockArea.CurBlockHeight + dropElapsed * dropElapsed * CapsConfig.Instance.DropAcc * m_blockArea.CurBlockHeight - (to.y - from.y) * m_blockArea.CurBlockHeight);
		}
		else
		{
			block.y_move = (int)(CapsConfig.Instance.SlideSpeed * dropElapsed * m_blockArea.CurBlockHeight - m_blockArea.CurBlockHeight);
		}
		// Arrival: offsets are cleared and the block is placed at its cell; the dropping counter
		// is not changed here.
		if (block.y_move >= 0)
		{
			block.x_move = 0;
			block.y_move = 0;
			block.CurState = BlockState.MovingEnd;
			block.SetDepthByPosition(to.y);
			m_blockArea.RefreshBlockPos(to);
			needProcessDropDownEnd = true;
		}
	}

	public bool HasDropingOrEating()
	{
		return DropingBlockCount != 0 || EatingBlockCount != 0;
	}

	/// <summary>
	/// Repeats passes until one moves nothing. Each pass runs the straight drop on every column,
	/// then at most one portal move, then, if no portal move happened, at most one diagonal move.
	/// With BlockXStart 0 and BlockXEnd 8, each scan makes ten calls: columns 0 to 8, then 0 again.
	/// </summary>
	public bool DropDown()
	{
		bool bret = false;
		bool bLoop = true;
		bool skipIndirect = false;

		// Locks must be current before the first diagonal check, which reads the slope lock.
		UpdateSlopeLock();
		UpdateSwapLock();

		while (bLoop)
		{
			skipIndirect = false;
			int start = 0;
			int x = start;
			int i = 0;
			while (bLoop)
			{
				bLoop = false;
				while (i <= m_blockArea.BlockXEnd + 1)
				{
					if (DropDownStraight(x))
					{
						bret = true;
						bLoop = true;
					}
					i++;
					x++;
					if (x > m_blockArea.BlockXEnd)
					{
						x = m_blockArea.BlockXStart;
					}
				}
			}

			x = start;
			i = 0;
			while (i <= m_blockArea.BlockXEnd + 1)
			{
				// A portal move ends the scan and skips this pass's diagonal step, so portals are
				// served before diagonals.
				if (DropDownPortal(x))
				{
					bret = true;
					bLoop = true;
					skipIndirect = true;
					break;
				}
				i++;
				x++;
				if (x > m_blockArea.BlockXEnd)
				{
					x = m_blockArea.BlockXStart;
				}
			}

			x = start;
			i = 0;
			if (!skipIndirect)
			{
				while (i <= m_blockArea.BlockXEnd + 1)
				{
					if (DropDownIndirect(x))
					{
						bret = true;
						bLoop = true;
						break;
					}
					i++;
					x++;
					if (x > m_blockArea.BlockXEnd)
					{
						x = m_blockArea.BlockXStart;
					}
				}
			}

			// Locks are rebuilt after each pass so the next diagonal check sees blocks that just
			// started falling.
			UpdateSlopeLock();
			UpdateSwapLock();
		}

		if (bret)
		{
			m_bDropFromLeft = !m_bDropFromLeft;
		}
		return bret;
	}

	// 更新方块掉落不可到达的最大值，有些方块可能会掉落到这一行
	private void UpdateSlopeLock()
	{
		// Each column is scanned from the top and stops at the first dropping or eating block or
		// the first empty birth cell that generates and accepts drops. If nothing is found by row
		// BlockYEnd − 1, the lock goes back to 10. Any change raises needProcessDropDownEnd.
		m_bSlopeLocked = false;

		LogicBlock block;
		for (int i = m_blockArea.BlockXStart; i <= m_blockArea.BlockXEnd; i++)
		{
			for (int j = m_blockArea.BlockYStart; j <= m_blockArea.BlockYEnd; j++)
			{
				block = m_blockArea.GetBlock(i, j);
				if (block != null)
				{
					if (block.IsDroping() || block.IsEating())
					{
						// Uses the block's visual position: at j = 5 with y_move two heights short
						// (−2·height), the lock is 5 + (−2 + 1) = 4.
						int droppingMaxY = j + (int)(block.y_move / m_blockArea.CurBlockHeight + 1);
						if (m_slopeDropLock[i] != droppingMaxY)
						{
							needProcessDropDownEnd = true;
						}
						m_slopeDropLock[i] = droppingMaxY;
						m_bSlopeLocked = true;
						break;
					}
				}
				else//创生点预计方块
				{
					if (m_blockArea.PlayingStageData.CheckGridFlag(i, j, GridFlag.Birth) && m_blockArea.PlayingStageData.CheckGridFlag(i, j, GridFlag.GenerateCap)
					    && m_blockArea.PlayingStageData.CheckDropAble(i, j))
					{
						if (m_slopeDropLock[i] != j)
						{
							needProcessDropDownEnd = true;
						}
						m_slopeDropLock[i] = j;
						m_bSlopeLocked = true;
						break;
					}
				}

				if (j == m_blockArea.BlockYEnd - 1)
				{
					if (m_slopeDropLock[i] != 10)
					{
						needProcessDropDownEnd = true;
					}
					m_slopeDropLock[i] = 10;
				}
			}
		}
	}

	// 更新方块交换锁，当前位置下方还有正在掉落或消除的方块，需要交换到的目标列最大行数
	public void UpdateSwapLock()
	{
		LogicBlock block;
		// Scans each column from the bottom, so the first falling block found is the lowest one.
		for (int i = m_blockArea.BlockXStart; i <= m_blockArea.BlockXEnd; i++)
		{
			m_swapLock[i] = -1;
			for (int j = m_blockArea.BlockYEnd; j >= m_blockArea.BlockYStart; j--)
			{
				block = m_blockArea.GetBlock(i, j);
				if (block != null)
				{
					if (block.IsDroping() || block.IsEating())
					{
						if (m_swapLock[i] < j)
						{
							m_swapLock[i] = j;
						}
						break;
					}
				}
			}
		}
	}

	//计算一列是否存在直接可掉落点
	private bool DropDownStraight(int x)
	{
		// Blocks are visited from the bottom row up, so lower blocks settle before those above
		// drop onto them. Each droppable block moves to the last of the empty drop-able cells
		// directly below it.
		bool retBool = false;
		Position newPos = new Position();
		LogicBlock block, newBlock;

		for (int j = GameUtil.BlockCountY - 1; j >= 0; j--)
		{
			block = m_blockArea.GetBlock(x, j);

			if (block == null || !block.IsDropdownable())
			{
				continue;
			}
			bool CanDown = false;

			int tempy = j;
			if (CheckPosCanDropDown(x, tempy + 1))
			{
				tempy++;
				while (true)
				{
					if (!CheckPosCanDropDown(x, tempy + 1))
					{
						break;
					}
					tempy++;
				}
				newPos.Set(x, tempy);
				CanDown = true;
			}
			if (CanDown)
			{
				m_blockArea.SetBlock(newPos.x, newPos.y, block);
				newBlock = m_blockArea.GetBlock(newPos.x, newPos.y);
				// A fresh fall starts its timer and origin. A block already falling keeps both, so
				// its accelerating fall continues over the longer distance, unless it came from
				// another column or lands on a portal exit.
				if (!newBlock.IsDroping())
				{
					ChangeDroppingCount(1);
					newBlock.DropingStartTime = m_blockArea.GetGameTimeSinceStartUp();
					newBlock.droppingFrom.Set(x, j);
				}
				else
				{
					if (newBlock.droppingFrom.x != newPos.x
					    || m_blockArea.PlayingStageData.CheckGridFlag(newPos.x, newPos.y, GridFlag.PortalEnd))
					{
						newBlock.DropingStartTime = m_blockArea.GetGameTimeSinceStartUp();
						newBlock.droppingFrom.Set(x, j);
					}
				}
				newBlock.CurState = BlockState.Moving;
				m_blockArea.SetBlock(x, j, null);
				retBool = true;
			}
		}

		//制造
		for (int j = GameUtil.BlockCountY - 1; j >= 0; j--)
		{
			// Fills an empty birth cell and every reachable empty cell below it with new blocks
			// that appear one row above the birth cell. Start times are staggered: birth at row 0
			// with rows 0 to 3 free gives tempy 3, so row 3 starts now, row 2 after one
			// CreateBlockInterval, and row 0 after three.
			if (m_blockArea.PlayingStageData.CheckGridFlag(x, j, GridFlag.Birth)
			    && m_blockArea.PlayingStageData.GetPowerDown(x, j) == PowerDownEnum.None
			    && m_blockArea.GetBlock(x, j) == null)
			{
				// createYPoint holds the birth row only while CreateBlock runs and is set back to
				// 0 afterwards.
				m_blockArea.createYPoint = j;
				int tempy = j;
				while (true)
				{
					if (!CheckPosCanDropDown(x, tempy + 1))
					{
						break;
					}
					tempy++;
				}
				for (int k = tempy; k >= j; k--)
				{
					m_blockArea.CreateBlock(x, k, false, j - 1, false, false);
					newBlock = m_blockArea.GetBlock(x, k);
					if (!newBlock.IsDroping())
					{
						ChangeDroppingCount(1);
					}
					newBlock.CurState = BlockState.Moving;
					newBlock.droppingFrom.Set(x, j - 1);
					newBlock.DropingStartTime = m_blockArea.GetGameTimeSinceStartUp() + (tempy - k) * CustomConfig.CreateBlockInterval;
					newBlock.y_move = -1000;
					retBool = true;
				}
				m_blockArea.createYPoint = 0;
			}
		}

		return retBool;
	}

	//计算一列是否有传送点可到达
	private bool DropDownPortal(int x)
	{
		bool retBool = false;
		Position bornPos = new Position();
		Position newPos = new Position();

		LogicBlock block;
		bool bNeedShadowObj = false;

		for (int j = 0; j < GameUtil.BlockCountY; j++)
		{
			newPos = new Position(x, j);
			if (CheckPosCanDropDown(x, j) && m_blockArea.PlayingStageData.CheckGridFlag(x, j, GridFlag.PortalEnd))
			{
				bornPos = m_blockArea.PlayingStageData.PortalToMap[newPos.ToInt()].from;
				block = m_blockArea.GetBlock(bornPos.x, bornPos.y);
				if (block != null && block.IsDropdownable())
				{
					retBool = true;
					bNeedShadowObj = true;
					break;
				}
			}
		}

		if (retBool)
		{
			block = m_blockArea.GetBlock(bornPos.x, bornPos.y);
			m_blockArea.SetBlock(x, newPos.y, block);

			if (!block.IsDroping())
			{
				ChangeDroppingCount(1);
			}
			block.CurState = BlockState.Moving;


			if (bNeedShadowObj)
			{
				block.droppingFrom.Set(x, newPos.y - 1);
				block.CreateShadowObj();
			}

			m_blockArea.SetBlock(bornPos.x, bornPos.y, null);

			block.DropingStartTime = m_blockArea.GetGameTimeSinceStartUp();

			return true;
		}

		return false;
	}

	//计算一列是否有间接可掉落点
	private bool DropDownIndirect(int x)
	{
		bool retBool = false;
		Position fromPos = new Position();
		Position newPos = new Position();
		LogicBlock block;
		for (int j = 0; j < GameUtil.BlockCountY; j++)
		{
			newPos = new Position(x, j);
			if (CheckPosCanDropDown(x, j, false))
			{
				if (!CheckPosCanDropIndirect(x, j))
				{
					continue;
				}

				TDirection firstCheckD = TDirection.EDir_LeftUp;
				TDirection secondCheckD = TDirection.EDir_UpRight;
				if (!m_bDropFromLeft)
				{
					firstCheckD = TDirection.EDir_UpRight;
					secondCheckD = TDirection.EDir_LeftUp;
				}

				Position newPos2 = new Position(x, j);
				fromPos = GameUtil.GoTo(newPos2, firstCheckD, 1);
				bool bStopLeft = false;
				bool bStopRight = false;
				// When ropes exist, both diagonals are tested first; the cell is skipped if both
				// are blocked, and fromPos is reset to the first candidate.
				if (m_blockArea.PlayingStageData.Ropes.Count > 0)
				{
					Position lastFromPos = fromPos;
					if (RopeStopIndirect(fromPos, newPos2, firstCheckD))
					{
						bStopLeft = true;
					}
					fromPos = GameUtil.GoTo(newPos2, secondCheckD, 1);
					if (RopeStopIndirect(fromPos, newPos2, secondCheckD))
					{
						bStopRight = true;
					}
					if (bStopLeft && bStopRight)
					{
						continue;
					}
					fromPos = lastFromPos;

				}

				block = m_blockArea.GetBlockInArea(fromPos.x, fromPos.y);
				if (!bStopLeft && block != null && block.IsDropdownable())
				{
					retBool = true;
					break;
				}

				fromPos = GameUtil.GoTo(newPos2, secondCheckD, 1);
				block = m_blockArea.GetBlockInArea(fromPos.x, fromPos.y);
				if (!bStopRight && block != null && block.IsDropdownable())
				{
					retBool = true;
					break;
				}
			}
		}

		if (retBool)
		{
			block = m_blockArea.GetBlock(fromPos.x, fromPos.y);
			m_blockArea.SetBlock(x, newPos.y, block);

			if (!block.IsDroping())
			{
				ChangeDroppingCount(1);
			}
			block.CurState = BlockState.Moving;
			block.droppingFrom.Set(fromPos.x, fromPos.y);
			block.DropingStartTime = m_blockArea.GetGameTimeSinceStartUp();
			m_blockArea.SetBlock(fromPos.x, fromPos.y, null);

			return true;
		}

		return false;
	}

	public bool CheckPosCanDropIndirect(int x, int y)
	{
		// With a lock of 4, rows 0 to 3 accept diagonal drops.
		return m_slopeDropLock[x] > y;
	}

	/// <summary>
	/// Blocks a diagonal move from fromPos into pos if ropes close the corner on either cell's
	/// facing sides, or the facing vertical pair, or the facing horizontal pair. The result is
	/// false when there are no ropes or either position is off the grid.
	/// </summary>
	public bool RopeStopIndirect(Position fromPos, Position pos, TDirection fromDir)
	{
		if (m_blockArea.PlayingStageData.Ropes.Count == 0)
		{
			return false;
		}
		if (!GameUtil.CheckPosAvailable(fromPos) || !GameUtil.CheckPosAvailable(pos))
		{
			return false;
		}
		if (fromDir == TDirection.EDir_LeftUp)
		{
			if (HasRopes(fromPos.x, fromPos.y, TDirection.EDir_Down) && HasRopes(fromPos.x, fromPos.y, TDirection.EDir_Right))
			{
				return true;
			}
			if (HasRopes(pos.x, pos.y, TDirection.EDir_Up) && HasRopes(pos.x, pos.y, TDirection.EDir_Left))
			{
				return true;
			}
			if (HasRopes(fromPos.x, fromPos.y, TDirection.EDir_Down) && HasRopes(pos.x, pos.y, TDirection.EDir_Up))
			{
				return true;
			}
			if (HasRopes(fromPos.x, fromPos.y, TDirection.EDir_Right) && HasRopes(pos.x, pos.y, TDirection.EDir_Left))
			{
				return true;
			}
		}
		else if (fromDir == TDirection.EDir_UpRight)
		{
			if (HasRopes(fromPos.x, fromPos.y, TDirection.EDir_Down) && HasRopes(fromPos.x, fromPos.y, TDirection.EDir_Left))
			{
				return true;
			}
			if (HasRopes(pos.x, pos.y, TDirection.EDir_Up) && HasRopes(pos.x, pos.y, TDirection.EDir_Right))
			{
				return true;
			}
			if (HasRopes(fromPos.x, fromPos.y, TDirection.EDir_Down) && HasRopes(pos.x, pos.y, TDirection.EDir_Up))
			{
				return true;
			}
			if (HasRopes(fromPos.x, fromPos.y, TDirection.EDir_Left) && HasRopes(pos.x, pos.y, TDirection.EDir_Right))
			{
				return true;
			}
		}

		return false;
	}

	public bool HasRopes(int x, int y, TDirection dir)
	{
		// RopeMap is indexed by the direction's integer value, then by column and row.
		return m_blockArea.PlayingStageData.RopeMap[(int)dir][x, y];
	}

	/// <summary>
	/// If the cell below is open, the block is moved straight down and true is returned. Otherwise
	/// true only signals that a lower diagonal cell could take it, and nothing is moved. Each
	/// target names the side it is entered from (leftDown from up-right) for the rope check.
	/// </summary>
	public bool CheckDropping(int i, int j)
	{
		current.Set(i, j);
		leftDown.Set(i - 1, j + 1);
		rightDown.Set(i + 1, j + 1);
		if (CheckPosCanDropDown(i, j + 1))
		{
			KeepDroping(i, j);
			return true;
		}
		else if (CheckPosCanDropDown(leftDown.x, leftDown.y, false) && CheckPosCanDropIndirect(leftDown.x, leftDown.y)
		         && !RopeStopIndirect(current, leftDown, TDirection.EDir_UpRight))
		{
			return true;
		}
		else if (CheckPosCanDropDown(rightDown.x, rightDown.y, false) && CheckPosCanDropIndirect(rightDown.x, rightDown.y)
		         && !RopeStopIndirect(current, rightDown, TDirection.EDir_LeftUp))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Single-block version of the straight drop in DropDownStraight, with the same timer and
	/// origin rules.
	/// </summary>
	public bool KeepDroping(int x, int y)
	{
		bool retBool = false;
		Position newPos = new Position();

		LogicBlock block = m_blockArea.GetBlock(x, y);

		if (block != null && block.IsDropdownable())
		{
			bool CanDown = false;
			int tempy = y;
			if (CheckPosCanDropDown(x, tempy + 1))
			{
				tempy++;
				while (true)
				{
					if (!CheckPosCanDropDown(x, tempy + 1))
					{
						break;
					}
					tempy++;
				}
				newPos.Set(x, tempy);
				CanDown = true;
			}
			if (CanDown)
			{
				m_blockArea.SetBlock(newPos.x, newPos.y, block);
				if (!block.IsDroping())
				{
					ChangeDroppingCount(1);
					block.DropingStartTime = m_blockArea.GetGameTimeSinceStartUp();
					block.droppingFrom.Set(x, y);
				}
				else
				{
					if (block.droppingFrom.x != newPos.x
					    || m_blockArea.PlayingStageData.CheckGridFlag(newPos.x, newPos.y, GridFlag.PortalEnd))
					{
						block.DropingStartTime = m_blockArea.GetGameTimeSinceStartUp();
						block.droppingFrom.Set(x, y);
					}
				}
				block.CurState = BlockState.Moving;
				m_blockArea.SetBlock(x, y, null);
				retBool = true;
			}
		}
		return retBool;
	}

	public void RefreshDropingBlockCount()
	{
		// A zero counter is left alone; a nonzero one is replaced by a scan count, and the change
		// time is not restamped.
		if (DropingBlockCount != 0)
		{
			DropingBlockCount = 0;
			LogicBlock block;
			for (int i = m_blockArea.BlockXStart; i <= m_blockArea.BlockXEnd; i++)
			{
				for (int j = m_blockArea.BlockYStart; j <= m_blockArea.BlockYEnd; j++)
				{
					block = m_blockArea.GetBlock(i, j);
					if (block != null && block.IsDroping())
					{
						DropingBlockCount++;
					}
				}
			}
		}
	}

	public void RefreshEatingBlockCount()
	{
		if (EatingBlockCount != 0)
		{
			EatingBlockCount = 0;
			LogicBlock block;
			for (int i = m_blockArea.BlockXStart; i <= m_blockArea.BlockXEnd; i++)
			{
				for (int j = m_blockArea.BlockYStart; j <= m_blockArea.BlockYEnd; j++)
				{
					block = m_blockArea.GetBlock(i, j);
					if (block != null && block.IsEating())
					{
						EatingBlockCount++;
					}
				}
			}
		}
	}

	/// <summary>
	/// Negative amounts decrement; every call restamps the time FixedUpdate measures from.
	/// </summary>
	public void ChangeDroppingCount(int i)
	{
		DropingBlockCount += i;
		m_droppingCountChangeStartTime = m_blockArea.GetGameTimeSinceStartUp();
	}

	public void ChangeEatingCount(int i)
	{
		EatingBlockCount += i;
		m_eatingCountChangeStartTime = m_blockArea.GetGameTimeSinceStartUp();
	}


	public bool CheckMoveWhenDroping(Position p, Position clickMoveSelectPos)
	{
		// Refuses a move if either cell is at or above its column's lock row: with lock 4, rows 0
		// to 4 are refused. A lock of −1 refuses nothing.
		if (p.y <= m_swapLock[p.x] || clickMoveSelectPos.y <= m_swapLock[clickMoveSelectPos.x])
		{
			return false;
		}
		return true;
	}

	public bool CheckDropEnd()
	{
		return DropingBlockCount == 0 && EatingBlockCount == 0 && !m_bSlopeLocked;
	}

	public bool CheckPosCanDropDown(int x, int y, bool checkRopes = true, TDirection dir = TDirection.EDir_Up)
	{
		// Off-grid or occupied cells refuse at once; otherwise stage data decides, using the rope
		// flag and entry direction.
		if (!GameUtil.CheckPosAvailable(x, y))
		{
			return false;
		}

		if (m_blockArea.GetBlock(x, y) != null)
		{
			return false;
		}

		return m_blockArea.PlayingStageData.CheckPosCanDropDown(x, y, checkRopes, dir);
	}
}
