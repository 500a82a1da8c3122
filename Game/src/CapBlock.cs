/*
 * Extends the in-game block with a pooled shadow and a scale that follows the area. It also
 * attaches particle effects to rainbow and bomb blocks and can raise the block above all others
 * while it is highlighted. The shadow taken from the area pool is what the base SetCut moves and
 * fills.
 */
using UnityEngine;

public class CapBlock : BlockInGame
{
    public CapBlock(BlockAreaGame blockArea)
        : base(blockArea)
    {

    }

    /// <summary>
    /// Hides the shadow and returns it to the area pool; does nothing when no shadow is held.
    /// </summary>
    public void FreeShadowObject()
    {
        if (m_shadowObj != null)
        {
            m_shadowObj.gameObject.SetActive(false);
            m_blockArea.m_gamePool.AddFreeShadowObj(m_shadowObj);
            m_shadowObj = null;
        }
    }

    public override void CreateShadowObj()
    {
        // The old shadow is freed first, so a block holds at most one pooled shadow. The new one
        // copies the body's sprite name.
        this.FreeShadowObject();
        this.m_shadowObj = this.m_blockArea.m_gamePool.GetFreeShadowObj();
        this.m_shadowObj.SetActive(true);
        this.m_shadowObj.body.spriteName = m_bodySprite.spriteName;
    }

    public override void SetScale(Vector3 scale)
    {
        // Scale is uniform and taken from x alone: BlockScaleX 0.5 with scale.x 2 gives (1, 1, 1).
        var scaleX = m_blockArea.BlockScaleX * scale.x;
        transform.localScale = new Vector3(scaleX, scaleX, 1);

    }

    public override void RefreshBlockSprite(bool refreshCollectIndex = true)
    {
        // The base refresh has already destroyed m_attachParticle, so a new holder is made here
        // whenever one is needed.
        base.RefreshBlockSprite(refreshCollectIndex);

        if (color == TBlockColor.EatAColor)
        {
            if (BlockInGame.m_eatAColorInstance == null)
            {
                BlockInGame.m_eatAColorInstance = Resources.Load("Effects/EatAColorParticle") as GameObject;
            }

            if (m_attachParticle == null)
            {
                m_attachParticle = Util.CreateObject(m_anim.transform, "AttachParticle").transform;
            }
            Util.CopyObject(BlockInGame.m_eatAColorInstance, m_attachParticle).GetComponent<BlockSpecial>();
        }
        else if (IsBomb())
        {
            // Bomb1 maps to slot 0 and so to "BombParticle1", the same naming InitBombInstance
            // uses.
            int index = (int)(this.color) - (int)TBlockColor.Bomb1;
            if (BlockInGame.m_bombInstance[index] == null)
            {
                BlockInGame.m_bombInstance[index] = Resources.Load("Effects/BombParticle" + (index + 1)) as GameObject;
            }

            if (m_attachParticle == null)
            {
                m_attachParticle = Util.CreateObject(m_anim.transform, "AttachParticle").transform;
            }
            Util.CopyObject(BlockInGame.m_bombInstance[index], m_attachParticle);
        }
    }

    public bool IsEditorStaticBlock()
    {
        return this.IsNut() || this.IsSand() || this.IsBombOrRainbow() || this.color == TBlockColor.Fruit || this.color == TBlockColor.Step;
    }

    public void SetHighLight()
    {
        if (!m_isHighLight)
        {
            // Base depth 10000 lifts every layer above normally placed blocks; HideHighLight
            // restores the depth from row y.
            this.SetBaseDepth(10000);
        }
        m_isHighLight = true;
    }

    public void HideHighLight(int y)
    {
        if (m_isHighLight)
        {
            m_isHighLight = false;
            this.SetDepthByPosition(y);
        }
    }
}
