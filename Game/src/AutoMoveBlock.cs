/*
 * Animates one block, and the grid sprite under it, as a portal carries it from its source cell to
 * its target cell, driven by a progress value from 0 to 1. The constructor records the source
 * cell's power-down, box and cream values and decides whether the move is a jump or a slide.
 * Update is called with rising progress to set the block's pixel offsets and scale. MoveEnd is
 * called once at the end to clear the offsets, restore scale and return the block to its normal
 * state flow.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public struct AutoMoveBlock
{
  public Position from;
  public Position to;
  public CapBlock block;
  /// <summary>
  /// True when the cells are two or more steps apart; such moves shrink out and grow back instead
  /// of sliding.
  /// </summary>
  public bool bGap;
  public PowerDownEnum blockEnum;
  public GridSprites gridSprite;
  public GridSprites gridSpriteCopy;
  public int HP;
  public int boxHp;
  public int creamHp;
  private BlockAreaGame m_blockArea;

  public AutoMoveBlock(BlockAreaGame blockArea, Portal portal, CapBlock block, GridSprites sprite, int hp)
  {
    this.m_blockArea = blockArea;
    this.gridSprite = sprite;
    this.gridSpriteCopy = new GridSprites(this.gridSprite);
    this.from = portal.from;
    this.to = portal.to;
    this.block = block;
    this.HP = hp;
    this.blockEnum = GameLogic.Singleton.PlayingStageData.GetPowerDown(portal.from.x, portal.from.y);
    // The Manhattan distance between the cells decides this: (3,4) to (3,5) gives 1, a slide,
    // while (3,4) to (3,7) gives 3, a jump.
    if ((double) (Mathf.Abs(this.from.x - this.to.x) + Mathf.Abs(this.from.y - this.to.y)) > 1.5)
      this.bGap = true;
    else
      this.bGap = false;
    this.boxHp = this.m_blockArea.PlayingStageData.BoxMap[this.from.x, this.from.y];
    this.creamHp = this.m_blockArea.PlayingStageData.CreamMap[this.from.x, this.from.y];
  }

  /// <summary>
  /// Returns true only when the block was moved into MovingEnd. A dropping or locked block keeps
  /// its state, but its offsets and transform are still reset.
  /// </summary>
  public bool MoveEnd()
  {
    bool putInMovingEnd = false;
    if (this.block != null)
    {
      if (!this.block.IsDroping() && this.block.CurState != BlockState.Locked)
      {
        this.block.CurState = BlockState.MovingEnd;
        putInMovingEnd = true;
      }
      this.block.IsAutoMoveEnd = true;
      this.block.ResetTransfrom();
      this.block.x_move = 0;
      this.block.y_move = 0;
    }
    if (this.block != null)
      this.block.SetScale(Vector3.one);
    if (this.gridSprite != null)
      this.gridSprite.SetScaleTransporter(Vector3.one);
    return putInMovingEnd;
  }

  public void ResetScale(Transform trans)
  {
    trans.localScale = new Vector3(this.m_blockArea.BlockScaleX, this.m_blockArea.BlockScaleY, 0.0f);
  }

  public void Update(float lerp)
  {
    if (this.bGap)
    {
      // The first half shrinks to nothing: lerp 0.25 gives scale 0.5, and lerp 0.5 gives 0.
      if ((double) lerp < 0.5)
      {
        Vector3 localScale = new Vector3(1f - lerp * 2f, 1f - lerp * 2f, 1f);
        if (this.block != null)
          this.block.SetScale(localScale);
        if (this.gridSprite == null)
          return;
        this.gridSprite.SetScaleTransporter(localScale);
      }
      else
      {
        // The second half places the block at the full target offset and grows it back: lerp 0.75
        // gives 0.5, and lerp 1 gives full size. Both axes use CurBlockWidth as the cell size.
        Vector3 localScale = new Vector3((lerp - 0.5f) * 2f, (lerp - 0.5f) * 2f, 1f);
        float offsetX = (float) (this.to.x - this.from.x) * this.m_blockArea.CurBlockWidth;
        float offsetY = (float) (this.to.y - this.from.y) * this.m_blockArea.CurBlockWidth;
        if (this.block != null)
        {
          this.block.x_move = (int) offsetX;
          this.block.y_move = (int) offsetY;
          this.block.SetScale(localScale);
        }
        if (this.gridSprite == null)
          return;
        this.SetGridSpritePos(this.from, offsetX, offsetY);
        this.gridSprite.SetScaleTransporter(localScale);
      }
    }
    else
    {
      // A slide covers adjacent cells, so only one axis changes and at most one of the two
      // branches below runs. Offsets are truncated to whole pixels.
      if (this.from.x != this.to.x)
      {
        float offsetX = Mathf.Lerp(0.0f, this.m_blockArea.GetXPosF(this.to.x) - this.m_blockArea.GetXPosF(this.from.x), lerp);
        if (this.block != null)
          this.block.x_move = (int) offsetX;
        if (this.gridSprite != null)
          this.SetGridSpritePos(this.from, offsetX, 0.0f);
      }
      if (this.from.y == this.to.y)
        return;
      float offsetY = Mathf.Lerp(0.0f, this.m_blockArea.GetYPosF(this.to.x, this.to.y) - this.m_blockArea.GetYPosF(this.from.x, this.from.y), lerp);
      if (this.block != null)
        this.block.y_move = (int) offsetY;
      if (this.gridSprite == null)
        return;
      this.SetGridSpritePos(this.from, 0.0f, offsetY);
    }
  }

  private void SetGridSpritePos(Position p, float ox, float oy)
  {
    // The Y position is negated, with the row offset subtracted, to turn grid row positions into
    // the sprite's coordinates.
    Vector3 pos = new Vector3(this.m_blockArea.GetXPosF(p) + ox, -this.m_blockArea.GetYPosF(p) - oy);
    this.gridSprite.SetPositionTransporter(pos);
  }
}
