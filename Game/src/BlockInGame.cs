/*
 * Gives a logic block its on-screen form: a copied cap object whose "AnimTrans" child holds a Body
 * sprite, plus overlay sprites, particles and an HP number drawer. The overlays are made on demand
 * by the Check* helpers. RefreshBlockSprite and Reset destroy them all, and RefreshBlockSprite
 * then rebuilds the ones the current color, special, cage ice and sand call for. Every color, HP
 * or special change goes through Change, which updates the logic state and then refreshes the
 * sprites. Draw order is kept by giving each layer a fixed offset from one base depth,
 * m_currDepth. The particle prefabs loaded by InitBombInstance are static and shared by all
 * blocks.
 */
using System;
using UnityEngine;


public class BlockInGame : LogicBlock
{
    public const int width = 66;
    public const int height = 66;

    private const float TotalHeight = 67f;
    private const float AttachmentYOffset = -4.0f;
    private const float AttachmentHeight = 80f;

    /// <summary>
    /// The `new` modifier hides an inherited transform member. This field holds the copied cap
    /// object, which SetScale, SetBlockPos and every child lookup work on.
    /// </summary>
    public new Transform transform;


    protected Animation m_anim;

    protected UISprite m_bodySprite;
    protected UISprite m_lightSprite;
    protected UISprite m_nestBaseSprite;
    protected UISprite m_cageIce2Sprite;
    protected UISprite m_specialSprite;
    protected UISprite m_cageSprite;
    protected UISprite m_sandSprite;
    protected Transform m_bodyParticle;
    protected Transform m_attachParticle;

    protected NumberDrawer m_hpDrawer;

    private BlockSpecial blockSpecial;
    
    public ShadowBird m_shadowObj;
    protected static GameObject m_eatAColorInstance;
    /// <summary>
    /// Four prefab slots; slot i holds "Effects/BombParticle" + (i + 1), so slot 0 loads
    /// BombParticle1.
    /// </summary>
    protected static GameObject[] m_bombInstance = new GameObject[4];

    public float m_resortEffectStartTime;
    public int m_invisibleBeforeY;

    /// <summary>
    /// Base depth for every layer: cage ice 2 +6, nest base +7, body +8, light +9, special +10, HP
    /// digits +11, cage +21, sand +22, and BlockSpecial sprites +i.
    /// </summary>
    protected int m_currDepth;
    protected bool m_isHighLight = false;

    protected BlockAreaGame m_blockArea;

    /// <summary>
    /// Fill fraction of the body sprite, where 1 is whole; SetCut does nothing while the requested
    /// value equals this one.
    /// </summary>
    protected float m_cut = 1;

    public BlockInGame(BlockAreaGame blockArea):base(blockArea)
    {
        m_blockArea = blockArea;
        this.Init(blockArea.capInstance);
    }

    void Init(Transform capInstance)
    {
        // Each block gets its own copy of the area's cap template under the template's parent, so
        // blocks never share sprites.
        this.transform = Util.CopyObject(capInstance.gameObject, capInstance.parent).transform;

        m_anim = transform.FindChild<Animation>("AnimTrans");
        // The body sits under the animation node, so clips played on m_anim move it and every
        // overlay parented to it.
        m_bodySprite = m_anim.transform.FindChild<UISprite>("Body");
    }

    public static void InitBombInstance()
    {
        // Only slots that are still null are loaded, so calling this again keeps prefabs already
        // loaded.
        for (int i = 0; i < m_bombInstance.Length; ++i)
        {
            if (m_bombInstance[i] == null)
            {
                m_bombInstance[i] = Resources.Load("Effects/BombParticle" + (i + 1)) as GameObject;
            }
        }
        if (m_eatAColorInstance == null)
        {
            m_eatAColorInstance = Resources.Load("Effects/EatAColorParticle") as GameObject;
        }
    }


    public override void SetDepthByPosition(int y)
    {
        SetBaseDepth(GameUtil.GetBaseDepth(y));
    }

    public override void SetBaseDepth(int depth)
    {
        // Returns early when the depth has not changed, which avoids touching every sprite again.
        if (m_currDepth == depth)
        {
            return;
        }
        m_currDepth = depth;
        // Example: depth 100 puts cage ice 2 at 106, nest base at 107, body at 108, light at 109,
        // special at 110, digits at 111, cage at 121 and sand at 122.
        m_bodySprite.depth = m_currDepth + 8;
        if (m_lightSprite != null)
        {
            m_lightSprite.depth = m_currDepth +9;
        }

        if (m_nestBaseSprite != null)
        {
            m_nestBaseSprite.depth = m_currDepth + 7;
        }
        if (m_specialSprite != null)
        {
            m_specialSprite.depth = m_currDepth + 10;
        }

        if (m_cageSprite != null)
        {
            m_cageSprite.depth = m_currDepth + 21;
        }
        if (m_sandSprite != null)
        {
            m_sandSprite.depth = m_currDepth + 22;
        }
        if (m_cageIce2Sprite != null)
        {
            m_cageIce2Sprite.depth = m_currDepth + 6;
        }
        if (m_hpDrawer != null)
        {
            for (int i = 0; i < this.m_hpDrawer.m_numbers.Length; i++)
            {
                this.m_hpDrawer.m_numbers[i].depth = this.m_currDepth + 11;
            }
        }
        ResetSpecialDepth();
    }

    private void ResetSpecialDepth()
    {
        if (blockSpecial != null)
        {

            for (int i = 0; i < blockSpecial.sprites.Length; i++)
            {
                // Sprites stack from the base depth upward, so three sprites at depth 100 get 100,
                // 101 and 102, all below the cage-ice-2 layer at 106.
                blockSpecial.sprites[i].depth = m_currDepth +i;
            }
        }
    }

    public override void RefreshBlockSprite(bool refreshCollectIndex = true)
    {
        if (refreshCollectIndex)
        {
            this.RefreshCollectFlag(m_myArea.PlayingStageData.CollectTargets);
        }

        if (blockSpecial != null)
        {
            GameObject.Destroy(blockSpecial.gameObject);
        }
          
        // Every overlay is cleared before the rebuild, so a block that changes kind keeps no stale
        // cage, light or HP layer; the branches below recreate only what they need.
        GameUtil.DestroyIf(ref this.blockSpecial);
        GameUtil.DestroyIf(ref this.m_hpDrawer);
        GameUtil.DestroyIf(ref m_bodyParticle);
        GameUtil.DestroyIf(ref m_attachParticle);
        GameUtil.DestroyIf(ref m_lightSprite);
        GameUtil.DestroyIf(ref m_nestBaseSprite);
        GameUtil.DestroyIf(ref m_cageIce2Sprite);
        GameUtil.DestroyIf(ref m_specialSprite);
        GameUtil.DestroyIf(ref m_cageSprite);
        GameUtil.DestroyIf(ref m_sandSprite);
        

        if (color == TBlockColor.EatAColor)
        {
            // For EatAColor and bombs, PlayAnim ignores the state it is given and plays the clip
            // named after the color.
            CheckLightSprite();
            m_lightSprite.spriteName = "EatAColor_light";
            this._RefreshBlockSprite(true);
            PlayAnim(BlockAnimState.None);
        }
        else if (IsBomb())
        {
            CheckLightSprite();
            m_lightSprite.spriteName = color.ToString() +"_light";
            this._RefreshBlockSprite(true);
            PlayAnim(BlockAnimState.None);
        }
        else if (IsNest())
        {
            // A nest's body name joins the color name and HP, so a color named X with Hp 2 gives
            // "XHP2". This branch skips _RefreshBlockSprite.
            m_bodySprite.spriteName = String.Format("{0}HP{1}", color.ToString() , Hp);
            CheckNestBaseSprite();
            m_nestBaseSprite.spriteName = "Bottle-Base";
            // Both particles load into the same body-particle holder, so a nest carries the two
            // effects at once.
            LoadBodyParticle("MilkChangeReadyParticle", true);
            LoadBodyParticle("MilkChangeStartParticle", true);

        }
        else if (color == TBlockColor.Step)
        {
            CheckHpTrans();
            this.m_hpDrawer.SetNumberRapid(Hp);
            _RefreshBlockSprite(true);
            // The HP number is shifted 7 units right of the body centre.
            m_hpDrawer.transform.localPosition = new Vector3(7, 0);
        }
        else
        {
            this._RefreshBlockSprite(true);
        }

        if (special == TSpecialBlock.Plane)
        {
            CheckHpTrans();
            CheckSpecialSprite();
            // The plane picture stops at 3: Hp 5 shows "Plane3", while the number drawer still
            // shows 5.
            if (Hp <= 3)
            {
                m_specialSprite.spriteName = "Plane" + Hp;
            }
            else
            {
                m_specialSprite.spriteName = "Plane" + 3;
            }
            this.m_hpDrawer.SetNumberRapid(Hp);
        }

        // CageIce2 takes both layers: the CageIce1 picture at +21 and a separate CageIce2 sprite
        // at +6.
        if ( cageIce == TCageIce.CageIce1 || cageIce == TCageIce.CageIce2)
        {
            CheckCageSprite();
            m_cageSprite.spriteName = "CageIce1";
        }
        if (cageIce == TCageIce.CageIce2)
        {
            CheckCageIce2Sprite();
            m_cageIce2Sprite.spriteName = "CageIce2";
        }
        if (sand > TSand.None)
        {
            CheckSandSprite();
            // The sand level's number becomes part of the name, so a level of 2 gives "Sand2".
            m_sandSprite.spriteName = "Sand" + (int)sand;
        }
    }

    /// <summary>
    /// Turns the animation node back on and sets the body name: Fruit always uses "Fruit1",
    /// SandBlock adds the HP (Hp 3 gives "SandBlock3"), and every other color uses its plain name.
    /// </summary>
    public void _RefreshBlockSprite(bool refreshCollectIndex = true)
    {
        this.m_anim.gameObject.SetActive(true);
        if (color == TBlockColor.Fruit)
        {
            m_bodySprite.spriteName = color.ToString() + "1";
        }
        else if (color == TBlockColor.SandBlock)
        {
            m_bodySprite.spriteName = color.ToString() + Hp;
        }
        else
        {
            m_bodySprite.spriteName = this.color.ToString();
        }
    }

    public float GetCut()
    {
        return this.m_cut;
    }

    /// <summary>
    /// The body keeps the fraction percent, and the shadow shows the rest (0.3 leaves 0.7). The
    /// shadow is placed at shadowPos's column and the row below it, shifted by y_move. It is moved
    /// only when shadowPos is available.
    /// </summary>
    public void SetCut(float percent, Position shadowPos)
    {

        if (this.m_cut == percent)
        {
            return;
        }
        m_bodySprite.fillAmount = percent;
        if (shadowPos.IsAvailable())
        {
            float shadowFill = 1f - percent;
            var gameArea = (BlockAreaGame)this.m_myArea;
            this.m_shadowObj.transform.localPosition = new Vector3(gameArea.GetXPosF(shadowPos), -(y_move + gameArea.GetYPosF(shadowPos.y + 1)));
            this.m_shadowObj.body.fillAmount = shadowFill;
        }
        this.m_cut = percent;

    }


    public override void Eat(float delay = 0)
    {
        // The state is read before base.Eat changes it. A block that was already eating keeps its
        // flags, so a second Eat does not replay the eat animation or effect.
        var curState = this.m_curState;
        base.Eat(delay);
        if (curState == BlockState.Eating)
        {
            return;
        }
        EatEffectPlayed = false;
        m_isEatAniPlayed = false;
    }

    /// <summary>
    /// Puts the body and animation node back to white, unit scale, zero offset and no rotation,
    /// clearing any pose a stopped clip left behind.
    /// </summary>
    public void ResetTransfrom()
    {
        m_bodySprite.color = new Color(1f,1f,1f,1f);
        m_bodySprite.transform.localScale = Vector3.one;
        m_bodySprite.transform.localPosition = Vector3.zero;
        m_anim.transform.localScale = Vector3.one;
        m_anim.transform.localPosition = Vector3.zero;
        m_anim.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        this.m_bodySprite.transform.localEulerAngles = Vector3.zero;
    }


    public override void Reset()
    {
        base.Reset();
        this.PlayEatEffectImmediately = false;
        m_invisibleBeforeY = -1;
        this.SetScale(Vector3.one);
        m_anim.Stop();
        m_bodySprite.color = new Color(1f, 1f, 1f, 1f);
        m_bodySprite.spriteName = string.Empty;
        // Restores the full body fill; passing an unavailable position leaves the shadow alone.
        SetCut(1f, Position.UnAvailablePos);

        this.EatProgressAdded = false;
        this.transform.localScale = Vector3.one;
        ResetTransfrom();
        isBombExplode = false;

        // Same teardown as in RefreshBlockSprite, so a reset block has only its bare body sprite.
        GameUtil.DestroyIf(ref this.blockSpecial);
        GameUtil.DestroyIf(ref this.m_hpDrawer);
        GameUtil.DestroyIf(ref m_bodyParticle);
        GameUtil.DestroyIf(ref m_attachParticle);
        GameUtil.DestroyIf(ref m_lightSprite);
        GameUtil.DestroyIf(ref m_nestBaseSprite);
        GameUtil.DestroyIf(ref m_cageIce2Sprite);
        GameUtil.DestroyIf(ref m_specialSprite);
        GameUtil.DestroyIf(ref m_cageSprite);
        GameUtil.DestroyIf(ref m_sandSprite);
    }

    /// <summary>
    /// Only a block in the Normal state that is not a nest, not sand and has no cage ice can be
    /// selected.
    /// </summary>
    public bool SelectAble()
    {
        if (this.m_curState != BlockState.Normal)
        {
            return false;
        }
        if (this.IsNest())
        {
            return false;
        }
        if (this.IsSand())
        {
            return false;
        }
        if (this.cageIce != TCageIce.None)
        {
            return false;
        }
        return true;
    }

    public virtual void SetScale(Vector3 scale)
    {
        this.transform.localScale = scale;
    }

    public float GetScale()
    {
        return this.transform.localScale.x;
    }
    public override void SetBlockPos(Vector3 pos)
    {
        this.transform.localPosition = pos;
    }

    public void SetHPColor(UISprite sprite)
    {
        sprite.color = NGUIMath.HexToColor(0xffffd3ff);
    }

    public override void ChangeColor(TBlockColor color)
    {
        // Passes hp -9999, the same default the two-argument overload uses.
        ChangeSpecial(TSpecialBlock.Normal, color, -9999);
    }

    public override void ChangeColor(TBlockColor color, int hp = -9999)
    {
        ChangeSpecial(TSpecialBlock.Normal, color, hp);
    }

 

    public override void ChangeHP(int hp)
    {
        // Keeps the current special and color and changes only the HP.
        ChangeSpecial(this.special, this.color, hp);
    }


    public override void Change(TSpecialBlock special, TBlockColor color, int hp, TCageIce cageIce, TSand sand)
    {
        base.Change(special, color, hp, cageIce, sand);
        // The sprites are rebuilt after the logic state changes, so they always show the new
        // values.
        this.RefreshBlockSprite(true);
    }

    public Vector2 GetSize()
    {
        return new Vector2((float)this.m_bodySprite.width, (float)this.m_bodySprite.height);
    }

    public override void PlayEatAnim()
    {
        // The flag, which Eat clears, makes the eat clip play once per Eat. An EatDuration of 0 is
        // replaced by the configured EatTime.
        if (!m_isEatAniPlayed)
        {
            m_isEatAniPlayed = true;
            if (EatDuration == 0)
            {
                EatDuration = CapsConfig.Instance.EatTime;
            }

            if (color == TBlockColor.EatAColor)
            {
                m_anim.Play(GameEnumHelper.Instance.GetBlockAnimStateStr(BlockAnimState.RainbowEatAnim));
            }
            else
            {
                m_anim.Play(GameEnumHelper.Instance.GetBlockAnimStateStr(BlockAnimState.Eat));
            }
        }
    }
    public override void PlayAnim(BlockAnimState anim)
    {
        if (color == TBlockColor.EatAColor || IsBomb())
        {
            m_anim.Play(color.ToString());
            return;
        }
        // BlockAnimState.None stops the clip and resets the transforms; any other state plays the
        // clip whose name GameEnumHelper gives for it.
        if (anim == BlockAnimState.None)
        {
            m_anim.Stop();
            ResetTransfrom();
        }
        else
        {
            m_anim.Play(GameEnumHelper.Instance.GetBlockAnimStateStr(anim ));
        }
    }

    public void StopAnim()
    {
        PlayAnim(BlockAnimState.None);
    }

    public void LoadBodyParticle(string name, bool resetParticleColor = false)
    {
        // A null or empty name removes the whole particle holder rather than loading anything.
        if (String.IsNullOrEmpty(name))
        {
            GameUtil.DestroyIf(ref m_bodyParticle);
            return;
        }
        if (m_bodyParticle == null)
        {
            // The holder is made once under the body and reused, so repeated calls add effects
            // beside earlier ones.
            m_bodyParticle = Util.CreateObject(m_bodySprite.transform, "BodyParticle").transform;
        }
        GameObject particle = Util.LoadPrefabAtParent("Effects/" + name, m_bodyParticle);
        if (resetParticleColor)
        {
            // Maps the color onto a particle color counted from Nest1, e.g. Nest1 itself
            // gives value 1.
            GameUtil.SetParticleColor(particle.transform, (TBlockColor)((int)color - (int)TBlockColor.Nest1 + 1));
        }
    }

    private void CheckLightSprite ()
    {
        // The Check* helpers build an overlay once from one of the area's templates and give it
        // the same depth offset SetBaseDepth uses, so the order holds whether the overlay appears
        // before or after a depth change. Light, cage, sand, cage ice 2 and HP go under the body;
        // nest base and special go under the animation node.
        if (m_lightSprite == null)
        {
            m_lightSprite = Util.CopyObject(m_blockArea.blockLightInstance.gameObject, m_bodySprite.transform).GetComponent<UISprite>();
            m_lightSprite.gameObject.SetActive(true);
            m_lightSprite.depth = m_currDepth + 9;
            m_lightSprite.name = "Light";
        }
    }
    private void CheckNestBaseSprite()
    {
        if (m_nestBaseSprite == null)
        {
            m_nestBaseSprite = Util.CopyObject(m_blockArea.blockSprite.gameObject, m_anim.transform).GetComponent<UISprite>();
            m_nestBaseSprite.gameObject.SetActive(true);
            m_nestBaseSprite.depth = m_currDepth + 7;
            m_nestBaseSprite.name = "Attach";
        }
    }

    private void CheckSpecialSprite()
    {
        if (m_specialSprite == null)
        {
            m_specialSprite = Util.CopyObject(m_blockArea.blockSprite.gameObject, m_anim.transform).GetComponent<UISprite>();
            m_specialSprite.gameObject.SetActive(true);
            m_specialSprite.depth = m_currDepth + 10;
            m_specialSprite.name = "Attach";
        }
    }
    private void CheckCageSprite()
    {
        if (m_cageSprite == null)
        {
            m_cageSprite = Util.CopyObject(m_blockArea.blockSprite.gameObject, m_bodySprite.transform).GetComponent<UISprite>();
            m_cageSprite.gameObject.SetActive(true);
            m_cageSprite.depth = m_currDepth + 21;
            m_cageSprite.name = "Cage";
        }
    }
    private void CheckSandSprite()
    {
        if (m_sandSprite == null)
        {
            m_sandSprite = Util.CopyObject(m_blockArea.blockSprite.gameObject, m_bodySprite.transform).GetComponent<UISprite>();
            m_sandSprite.gameObject.SetActive(true);
            m_sandSprite.depth = m_currDepth + 22;
            m_sandSprite.name = "Sand";
        }
    }
    private void CheckHpTrans()
    {
        if (this.m_hpDrawer == null)
        {
            this.m_hpDrawer = Util.CopyObject(m_blockArea.blockHp.gameObject, this.m_bodySprite.transform).GetComponent<NumberDrawer>();
            this.m_hpDrawer.gameObject.SetActive(true);
            this.m_hpDrawer.name = "HP";
            // Digits created here start at base +11, matching SetBaseDepth.
            for (int i = 0; i < this.m_hpDrawer.m_numbers.Length; i++)
            {
                this.m_hpDrawer.m_numbers[i].depth = this.m_currDepth + 11;
            }
        }
    }

    private void CheckCageIce2Sprite ()
    {
        if (m_cageIce2Sprite == null)
        {
            m_cageIce2Sprite = Util.CopyObject(m_blockArea.blockSprite.gameObject, m_bodySprite.transform).GetComponent<UISprite>();
            m_cageIce2Sprite.gameObject.SetActive(true);
            m_cageIce2Sprite.depth = m_currDepth + 6;
            m_cageIce2Sprite.name = "CageIce2";
        }
    }
}


/// <summary>
/// Holds the sprites that ResetSpecialDepth stacks from the block's base depth.
/// </summary>
public class BlockSpecial : MonoBehaviour
{
    public UISprite[] sprites;

    public BlockSpecial()
    {

    }
}
