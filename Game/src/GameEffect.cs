/*
 * Preloads the particle effects the current stage can need and then plays them at board cells or
 * UI positions. The constructor stores the block area and parent transform, publishes itself
 * through the static Instance, and looks up the effect pool under the game area. InitRes must run
 * after construction: it reads the stage's colors, power-downs, counts and app flow to decide
 * which effect names go into FlyEffectManager's free list, and how many copies of each. The Play
 * and Effect methods map grid coordinates through the block area and spawn effects under
 * m_effectsPool. Several hand a callback to the effect, and that callback later changes a block,
 * the energy meter or the gold counter.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using System;

public class GameEffect 
{
    /// <summary>
    /// Set by the constructor, so it always refers to the most recently constructed instance.
    /// </summary>
    public static GameEffect Instance;
	GamePool m_gamePool;
	/// <summary>
	/// Parent for effects spawned during play. The path is resolved in the constructor, so
	/// GameState.Instance.GameArea must already exist by then.
	/// </summary>
	private Transform m_effectsPool;
	/// <summary>
	/// Parent transform used only for the copies preloaded in InitRes.
	/// </summary>
	private Transform m_transform;
	private BlockAreaGame m_blockArea;

	public GameEffect(BlockAreaGame blockArea, Transform transform, GamePool gamePool) 
	{
		m_blockArea = blockArea;
		m_gamePool = gamePool;
	    Instance = this;
		m_transform = transform;
		m_effectsPool = GameState.Instance.GameArea.transform.FindChild ("CapsPool/GameEffectPool");
	}

	/// <summary>
	/// Each AddParticleToFreeList call names an effect and a copy count. The names built here have
	/// to match the names that the play methods later build.
	/// </summary>
	public void InitRes()
	{
		List<int> colors = GetColors ();

		for(int i = 0; i < colors.Count; i++)
		{
			// The color integer is appended to the name, so color value 3 gives "EatEffectColor3"
			// with 10 copies.
			FlyEffectManager.Singleton.AddParticleToFreeList("EatEffectColor" + colors[i], m_transform, 10, true);
		}
		FlyEffectManager.Singleton.AddParticleToFreeList("CollectFly", m_transform, 10, false);
		FlyEffectManager.Singleton.AddParticleToFreeList("AddSpecialEffect", m_transform, 10, false);

		// One copy each of Bomb1 to Bomb4, matching the "Bomb" + n names that EatBlockEffect
		// builds.
		for(int i = 1; i <= 4; i++)
		{
			FlyEffectManager.Singleton.AddParticleToFreeList("Bomb" + i, m_transform, 1, false);
		}

		FlyEffectManager.Singleton.AddParticleToFreeList("EatColorFlyEffect", m_transform, 5, false);
		// The resort effect is only preloaded from stage 3 on, with 30 copies.
		if (GlobalVars.CurStageNum > 2) 
		{
			FlyEffectManager.Singleton.AddParticleToFreeList(CapsConfig.ResortInEffect, m_transform, 30, false);
		}
		FlyEffectManager.Singleton.AddParticleToFreeList("EatColorImpactEffect", m_transform, 2, false);

		bool hasFlower;
		bool hasPowerDown;
		// Both flags come from a single scan of the whole grid.
		CheckGrid(out hasFlower, out hasPowerDown);
		if(hasFlower)
		{
			FlyEffectManager.Singleton.AddParticleToFreeList("cowshoot-Effect", m_transform, 10, false);
		}
		
		if(hasPowerDown)
		{
			// hasPowerDown is true for any power-down other than None, flowers and nests included.
			FlyEffectManager.Singleton.AddParticleToFreeList("CageEffect1", m_transform, 10, false);
		}
		
		if (m_blockArea.NutCount > 0) 
		{
			FlyEffectManager.Singleton.AddParticleToFreeList("EatNutEffect1", m_transform, 10, false);
		}
		
		if(GlobalVars.CurStageData.JellyCount > 0)
		{
			FlyEffectManager.Singleton.AddParticleToFreeList("JellyEffect", m_transform, 10, false);
		}

        if (GlobalVars.CurStageData.CreamCount > 0)
        {
			// One copy per two creams, plus one, using integer division; 10 creams give 10/2+1 = 6
			// copies, and 1 cream gives 1.
			FlyEffectManager.Singleton.AddParticleToFreeList("CreamEffect", m_transform, GlobalVars.CurStageData.CreamCount / 2 + 1, false);
        }

        if (GlobalVars.CurStageData.StoneCount > 0)
        {
			// One copy per three stones, plus one; 7 stones give 7/3+1 = 3 copies.
			FlyEffectManager.Singleton.AddParticleToFreeList("StoneEffect", m_transform, GlobalVars.CurStageData.StoneCount / 3 + 1, false);
        }

		if(m_blockArea.BoxCount > 0)
		{
            FlyEffectManager.Singleton.AddParticleToFreeList("BoxEffect1", m_transform, 5, false);
            FlyEffectManager.Singleton.AddParticleToFreeList("BoxEffect2", m_transform, 5, false);
		}

		// Challenge mode needs four colors times three phases (travel, absorb, shrink), with 4
		// copies each. These names match the ones PlayPetEnergyEffect assembles.
		if(GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge)
			{
				FlyEffectManager.Singleton.AddParticleToFreeList("PetEnergyblue", m_transform, 4, false);
				FlyEffectManager.Singleton.AddParticleToFreeList("PetEnergyblueabsorb", m_transform, 4, false);
				FlyEffectManager.Singleton.AddParticleToFreeList("PetEnergyblueshrink", m_transform, 4, false);
				
				FlyEffectManager.Singleton.AddParticleToFreeList("PetEnergypink", m_transform, 4, false);
				FlyEffectManager.Singleton.AddParticleToFreeList("PetEnergypinkabsorb", m_transform, 4, false);
				FlyEffectManager.Singleton.AddParticleToFreeList("PetEnergypinkshrink", m_transform, 4, false);
				
				FlyEffectManager.Singleton.AddParticleToFreeList("PetEnergyred", m_transform, 4, false);
				FlyEffectManager.Singleton.AddParticleToFreeList("PetEnergyredabsorb", m_transform, 4, false);
				FlyEffectManager.Singleton.AddParticleToFreeList("PetEnergyredshrink", m_transform, 4, false);
				
				FlyEffectManager.Singleton.AddParticleToFreeList("PetEnergyyellow", m_transform, 4, false);
				FlyEffectManager.Singleton.AddParticleToFreeList("PetEnergyyellowabsorb", m_transform, 4, false);
				FlyEffectManager.Singleton.AddParticleToFreeList("PetEnergyyellowshrink", m_transform, 4, false);
			}

		//蛋壳预置
		bool[] isEgg = new bool[6];
		// Six flags, one per nest kind, so each egg effect pair is preloaded only once however
		// many nests the grid holds.
		StageData playStage = GlobalVars.CurStageData;
		for (int i = 0; i < GameUtil.BlockCountX; i++)
		{
			for (int j = 0; j < GameUtil.BlockCountY; j++)
			{
				PowerDownEnum powerDown = playStage.GetPowerDown(i,j);
                if (powerDown >= PowerDownEnum.Nest1 && powerDown <= PowerDownEnum.Nest6)
				{
					// The egg enum values must be consecutive from Nest1, so the difference
					// is an index from 0 to 5 into isEgg.
					int eggIndex = powerDown - PowerDownEnum.Nest1;
					isEgg[eggIndex] = true;
				}
			}
		}

		// The flag index is 0-based and the effect names are 1-based, so index 0 loads
		// "Block1EggCrust" and "Block1EggLeft".
		for (int s = 0; s < isEgg.Length; s++)
		{
			if (isEgg[s])
			{
				string crustName = string.Format("Block{0}EggCrust", s + 1);
				string leftName = string.Format("Block{0}EggLeft", s + 1);
				FlyEffectManager.Singleton.AddParticleToFreeList(crustName, m_transform, 5, false);
				FlyEffectManager.Singleton.AddParticleToFreeList(leftName, m_transform, 5, false);
			}
		}
           
		// The castle manager's pools are parented to m_effectsPool, not to m_transform.
		CastleFlyEffectManager.Singleton.AddParticleToFreeList("CollectFly", m_effectsPool, 10, false);
        CastleFlyEffectManager.Singleton.AddFreeNewEffect("CollectGoldEffect", m_effectsPool, 20);
    }

	/// <summary>
	/// With no weights, the loop lists the integer values from Block1 upward and stops below both
	/// MaxColor and colorCount. Which colors result therefore depends on Block1's integer value.
	/// With weights, each distinct weighted color is listed once, in HashSet enumeration order.
	/// </summary>
	List<int> GetColors()
	{
		List<int> colors = new List<int>();
		var weightValues = m_blockArea.PlayingStageData.ColorWeightValues;
		int colorCount = m_blockArea.PlayingStageData.ColorCount;
		if (weightValues.Count == 0)
		{
			for (int i = (int)TBlockColor.Block1; i < (int)TBlockColor.MaxColor && i < colorCount; i++)
			{
				colors.Add(i);
			}
		}
		else 
		{
			HashSet<TBlockColor> uniqueColors = new HashSet<TBlockColor>();
			for(int i = 0; i < weightValues.Count; i++)
			{
				if(!uniqueColors.Contains(weightValues[i]))
				{
					uniqueColors.Add(weightValues[i]);
				}
			}
			
			foreach(var color in uniqueColors)
			{
				colors.Add((int)color);
			}
		}
		return colors;
	}
	
	//检查是否有开花格和粘液格
	private void CheckGrid(out bool hasFlower, out bool hasPowerDown)
	{
		hasFlower = false;
		hasPowerDown = false;
		
		for(int i = 0; i < GameUtil.BlockCountX; i++)
		{
			for(int j = 0; j < GameUtil.BlockCountY; j++)
			{
				if(m_blockArea.PlayingStageData.GetPowerDown(i, j) == PowerDownEnum.Flower)
				{
					hasFlower = true;
				}
				if(m_blockArea.PlayingStageData.GetPowerDown(i, j) != PowerDownEnum.None)
				{
					hasPowerDown = true;
				}
			}
		}
	}

    public void PlayStoneParticle(PowerDownEnum powerDownEnum, Position pos)
    {
		// The y position takes both x and y, so a cell's vertical screen position can depend on
		// its column.
		FlyEffectManager.Singleton.AddPartile("StoneEffect", string.Empty, m_blockArea.GetXPos(pos.x), m_blockArea.GetYPos(pos.x, pos.y), m_effectsPool, 0f, 1);
    }

    public void PlayHitNestParticle(PowerDownEnum pd, Position pos)
    {
        // Maps a nest onto the color at the same offset, so Nest1 gives Block1. Appending
        // "EggCrust" to the color's enum name rebuilds the names preloaded in InitRes.
        TBlockColor color = TBlockColor.Block1 + (pd - PowerDownEnum.Nest1);
        string effectName = color + "EggCrust";

		FlyEffectManager.Singleton.AddPartileWithScale(effectName, null, m_blockArea.GetXPos(pos.x), m_blockArea.GetYPos(pos.x, pos.y), m_effectsPool, 0f, 1, Vector3.one);
    }

	/// <summary>
	/// The target is the pet collect image in the game head UI, taken in screen space. An absorb
	/// burst plays at the source and is stopped after 1 second, while the energy flies to the
	/// target in 1 second. On arrival the callback runs first, and then a shrink burst plays at the
	/// target and is stopped after 1 second.
	/// </summary>
	public void PlayPetEnergyEffect(TBlockColor color, Vector2 fromPos, Action callback)
	{
		UIGameHead ui = UIWindowManager.Singleton.GetUIWindow<UIGameHead>();

		Vector2 toPos = Vector3.zero;
		toPos = GameUtil.GetUIObjectScreenPos(ui.GetPetCollectImgTrans(color), ui.CurCamera);

		// The lowercased color name is appended to "PetEnergy", which gives the names preloaded in
		// challenge mode.
		var effect_name = "PetEnergy" + color.ToString().ToLower();

		// Screen y is negated and both coordinates are truncated to int before the particle is
		// placed in the effect pool.
		ParticleSystem absorbParticle = FlyEffectManager.Singleton.AddPartile(effect_name + "absorb", string.Empty, (int)fromPos.x, -(int)fromPos.y, m_effectsPool, 0f, 0);
		Timer.AddDelayFunc(1f, () => { absorbParticle.Stop(); });


		FlyEffectManager.Singleton.AddFlyPartile(effect_name, fromPos, toPos, 1f, m_effectsPool, ()=>
		                                                                       {
			callback();
			ParticleSystem shrinkParticle = FlyEffectManager.Singleton.AddPartile(effect_name + "shrink", string.Empty, (int)toPos.x, -(int)toPos.y, m_effectsPool, 0f, 0);
			Timer.AddDelayFunc(1f, () => { shrinkParticle.Stop(); });
		});
	}


	/// <summary>
	/// The impact particle always plays. Focus and camera shake only happen when showFocusEffect is
	/// set. The focus is larger (0.4 instead of 0.3) when no bomb color is given.
	/// </summary>
	public void PlayEatColorImpactEffect(Position pos, TBlockColor colorToBomb, bool showFocusEffect)
    {
		FlyEffectManager.Singleton.AddPartile("EatColorImpactEffect", null, m_blockArea.GetXPos(pos), m_blockArea.GetYPos(pos),
                                   m_effectsPool,
                                   0, 1);

        if (showFocusEffect)
        {
            if (colorToBomb == TBlockColor.None)
            {
                CameraEffectManager.Singleton.AddForcusEffect(m_blockArea.GetXPos(pos),
                                                              m_blockArea.GetYPos(pos),
                                                              0.4f,
                                                              0.4f,
                                                              0.13f,
                                                              0);
            }
            else
            {
                CameraEffectManager.Singleton.AddForcusEffect(m_blockArea.GetXPos(pos),
                                                              m_blockArea.GetYPos(pos),
                                                              0.3f,
                                                              0.3f,
                                                              0.1f,
                                                              0);
            }
			CameraEffectManager.Singleton.AddShakeCameraEffect(0.08f, 0.08f, 8f, 0.6f);
        }
    }

    public void PlayNutParticle(Position pos, CapBlock block)
    {
        // Nut2 uses the second nut effect; every other color falls back to EatNutEffect1.
        if (block.color == TBlockColor.Nut2)
        {
			FlyEffectManager.Singleton.AddPartile("EatNutEffect2", string.Empty, m_blockArea.GetXPos(pos), m_blockArea.GetYPos(pos),
                                       m_effectsPool,
                                       0, 1);
        }
        else
        {
			FlyEffectManager.Singleton.AddPartile("EatNutEffect1", string.Empty, m_blockArea.GetXPos(pos), m_blockArea.GetYPos(pos),
                                       m_effectsPool,
                                       0, 1);
        }
    }

    /// <summary>
    /// Three independent checks, so one block can trigger more than one effect. Plain colored
    /// blocks only play their color effect when they have not already exploded.
    /// </summary>
    public void EatBlockEffect(CapBlock block, int i, int j)
    {
        if (block.special == TSpecialBlock.Normal && block.color > TBlockColor.None && block.color < TBlockColor.MaxColor)
        {
			if(!block.Exploded)
			{
				// The expression equals the color's integer value, so color value 2 plays
				// CustomConfig.EatEffect followed by "2".
				int color = ((int)block.color - 1+ 1);
				FlyEffectManager.Singleton.AddPartileWithScale(CustomConfig.EatEffect + color, string.Empty, m_blockArea.GetXPos(i), m_blockArea.GetYPos(i, j),
				                                    m_effectsPool, 0f, 0, Vector3.one);
			}
        }
        // Bomb1 to Bomb4 give 1 to 4 and load the Bomb1 to Bomb4 particles.
        if (block.color >= TBlockColor.Bomb1 && block.color <= TBlockColor.Bomb4)
        {
			int color =  (int)block.color - (int)TBlockColor.Bomb1 + 1;
            FlyEffectManager.Singleton.AddPartile("Bomb" + color, string.Empty, m_blockArea.GetXPos(i), m_blockArea.GetYPos(i, j),
                                       m_effectsPool, 0, 0);
        }

        // EatAColor blocks play the plain "EatEffect" particle without a color suffix.
        if (block.color == TBlockColor.EatAColor)
        {
			FlyEffectManager.Singleton.AddPartileWithScale("EatEffect", string.Empty, m_blockArea.GetXPos(i), m_blockArea.GetYPos(i, j),
                                       m_effectsPool, 0f, 0, Vector3.one);
        }

    }
	
	//cub的光球效果
	public void EnergyGetEffect(int x, int y, UIGameHead gameHeadUI, Action cb)
	{
		Vector3 fromPos = new Vector3(m_blockArea.GetBlockX(x), -m_blockArea.GetBlockY(y), -1);
    	Vector3 toPos = GameUtil.GetUIObjectScreenPos(gameHeadUI.GetEnergyTrans(), gameHeadUI.CurCamera);
        
		var attractor = CastleFlyEffectManager.Singleton.GetEnergyGetAttractor();
		attractor.attractorPos = toPos;
		attractor.fromPos = fromPos;
        CastleFlyEffectManager.Singleton.AddFlyPartileWithAttractor(attractor, "EnergyGet", cb);
	}
	
	//cub的统一于消除和移动到目的地的动画， 进度条满了用
	public void EnergyFullEffect(int x, int y, UIGameHead gameHeadUI, Action callback)
	{
		Vector3 toPosCanvs = new Vector3(m_blockArea.GetBlockX(x), -m_blockArea.GetBlockY(y), -1);
		Vector3 fromPosCanvs = GameUtil.GetUIObjectScreenPos(gameHeadUI.GetEnergyTrans(), gameHeadUI.CurCamera);
		CapBlock block = m_blockArea.GetBlock(x, y);

		var blockSize = block.GetSize();
		// Scale is block width over 110 times the local scale; a width of 88 at local scale 1.25
		// gives 88/110*1.25 = 1.0.
		var scale = blockSize.x / 110f * block.transform.localScale.x;
		Vector3 plusScale = new Vector3(scale, scale, 1);

                 
        var attractor = CastleFlyEffectManager.Singleton.GetEnergyFullAttractor();
        attractor.fromPos = fromPosCanvs;
        attractor.attractorPos = toPosCanvs;
        attractor.scale = plusScale;
        // The same attractor object drives both the particle flight and the sprite flight below,
        // so both share one path and one scale.
        CastleFlyEffectManager.Singleton.AddFlyPartileWithAttractor(attractor, "EnergyFly", null);

    
		CastleFlyEffectManager.Singleton.AddFlyEffectWithAttractor(attractor, EffectSprite.GameElemSprite, "EatAColor", () =>
			{
			   
				FlyEffectManager.Singleton.AddPartile("EnergyFall", string.Empty, m_blockArea.GetXPos(x), m_blockArea.GetYPos(x, y), 
				                           m_effectsPool, 0f, 1);

				m_blockArea.GetBlock(x, y).ChangeColor(TBlockColor.EatAColor);

				// Depth is set to -100 first and then to row y, so the block's final depth follows
				// its row.
				m_blockArea.GetBlock(x, y).SetDepthByPosition(-100);
				m_blockArea.GetBlock(x, y).SetDepthByPosition(y);
					
				m_blockArea.Help();
			    callback();
			});
	}

    /// <summary>
    /// Waits 0.36 seconds before spawning the shot.
    /// </summary>
    public void MilkShootEffect(int i, int j, TBlockColor color, Position dest, Action cb)
    {
		Timer.AddDelayFunc(0.36f, () =>
		                   {
			_MilkShootEffect(i, j, color, dest, cb);
		});
	}

    /// <summary>
    /// The effect spawns at cell (i, j). Its Dest child is moved to the target block's world
    /// position, and Dest's local position then becomes the tween end, which turns the world target
    /// into the tween's local space. The block at dest must exist.
    /// </summary>
    public void _MilkShootEffect(int i, int j, TBlockColor color, Position dest, Action cb)
    {
        var effect = SingletonClass<CastleFlyEffectManager>.Singleton.AddNewEffect("MilkShootEffect", m_effectsPool,
                                                        m_blockArea.GetXPosF(i), -m_blockArea.GetYPosF(i,j));

        var tweenPos = effect.obj.transform.FindChild<TweenPosition>("MoveBase");
        var destTrans = effect.obj.transform.FindChild("Dest");
        destTrans.position = m_blockArea.GetBlock(dest.x, dest.y).transform.position;
        tweenPos.to = destTrans.localPosition;

        var blockSpecial = effect.obj.GetComponent<BlockSpecial>();
        for (int i1 = 0; i1 < blockSpecial.sprites.Length; i1++)
        {
            blockSpecial.sprites[i1].spriteName = color.ToString();
            // Depth is 10000 + j*10 + sprite index; row 3, sprite 2 gives 10032, so lower rows
            // draw above upper ones.
            blockSpecial.sprites[i1].depth =
                10000 + j * 10 + i1;
        }

        // Set replaces any earlier finish handler on the reused effect, so only this call's cb
        // runs. Finishing hides the effect before cb.
        EventDelegate.Set(tweenPos.onFinished, () =>
        {
            effect.obj.SetActive(false);
            cb();
        });
        GameUtil.SetParticleColor(effect.obj.transform, color);           
    }

    /// <summary>
    /// Uses the same Dest-child tween as _MilkShootEffect, aimed at the gold icon in the game head.
    /// On arrival it hides the effect, increments the gold counter, plays the end sound and bursts
    /// a particle at the icon.
    /// </summary>
    public void CollectGoldEffect(int i, int j)
    {
        UIGameHead gameHead = UIWindowManager.Singleton.GetUIWindow<UIGameHead>();
        var goldTrans = gameHead.GetCollectGoldTrans();

        var effect = SingletonClass<CastleFlyEffectManager>.Singleton.AddNewEffect("CollectGoldEffect", m_effectsPool,
        m_blockArea.GetXPosF(i), -m_blockArea.GetYPosF(i, j));

        var tweenPos = effect.obj.transform.FindChild<TweenPosition>("MoveBase");
        var destTrans = effect.obj.transform.FindChild("Dest");
        destTrans.position = goldTrans.position;
        tweenPos.to = destTrans.localPosition;
        GamePool.Instance.PlaySoundNextFrame("31CoinFly");
        var goldSrcPos = GameUtil.GetUIObjectScreenPos(goldTrans, gameHead.CurCamera);
        // x is shifted by GameArea's local x, the transform under which m_effectsPool sits, so the
        // burst lines up with the icon.
        goldSrcPos = new Vector2(goldSrcPos.x - GameState.Instance.GameArea.transform.localPosition.x, goldSrcPos.y);
        EventDelegate.Set(tweenPos.onFinished, () =>
        {
            effect.obj.SetActive(false);
            gameHead.AddCollectGold();
            GamePool.Instance.PlaySoundNextFrame("32CoinFlyEnd");
            FlyEffectManager.Singleton.AddPartileWithScale("CollectGoldParticle", string.Empty, (int)goldSrcPos.x, -(int)goldSrcPos.y,
                                                           m_effectsPool, 0, 0, Vector3.one);
        });
    }

	public void BombEffect(Position p, bool isShowTime)
	{
		CapBlock block = m_blockArea.GetBlock(p);

        // Bomb1 gives range 0 and Bomb2 gives range 1. The range is only used for the shock wave
        // of those two colors.
        int range = block.color - TBlockColor.Bomb1;
        if (block.color == TBlockColor.Bomb1 || block.color == TBlockColor.Bomb2)
        {
	        SingletonClass<CastleCameraEffectManager>.Singleton.AddShockWavesEffect((int) m_blockArea.GetBlockX(p.x), (int) m_blockArea.GetBlockY(p.y), range);

        }
		// Bomb3 and Bomb4 skip focus and shake during show time. Bomb4 uses the stronger values.
		if (!isShowTime && block.color == TBlockColor.Bomb3)
        {
			CameraEffectManager.Singleton.AddForcusEffect(m_blockArea.GetXPos(p), m_blockArea.GetYPos(p), 0.15f, 0.4f, 0.13f, 0f);
			CameraEffectManager.Singleton.AddShakeCameraEffect(0.04f, 0.04f, 4f, 0.6f);
		}
		if (!isShowTime && block.color == TBlockColor.Bomb4)
		{
			CameraEffectManager.Singleton.AddForcusEffect(m_blockArea.GetXPos(p), m_blockArea.GetYPos(p), 0.25f, 0.5f, 0.13f, 0f);
			CameraEffectManager.Singleton.AddShakeCameraEffect(0.06f, 0.06f, 6f, 0.6f);
		}
    }

	/// <summary>
	/// The effect flies from the step counter to the block. If the block or its transform is
	/// missing, it returns before any effect or sound.
	/// </summary>
	public void StepRewardEffect(Position pos)
	{
		UIGameHead ui = UIWindowManager.Singleton.GetUIWindow<UIGameHead>();
		Vector2 src = Vector2.zero;
		src = GameUtil.GetUIObjectScreenPos(ui.GetMoveStepTrans(), ui.CurCamera);
		Vector2 dst = Vector2.zero;
		var block = m_blockArea.GetBlock(pos);
		
		if(block == null || block.transform == null)
		{
			return;
		}
		
		dst = GameUtil.GetUIObjectScreenPos(block.transform, ui.CurCamera);
		FlyEffectManager.Singleton.AddFlyEffect(EffectSprite.UISingleSpriteOnUI, "EndRewardEffect", src, dst, 0.5f, 0f, null);
		FlyEffectManager.Singleton.AddFlyPartile("EndRewardEffect", src, dst, 1f, m_effectsPool, null);
		
		Util.PlaySound("37StepReward");
		
		Timer.AddDelayFunc(0.5f, () =>
		                   {
			// Range(0, 10) gives 0 to 9: 0 to 4 give Bomb1 (50%), 5 to 8 give Bomb2 (40%), and 9
			// gives Bomb3 (10%).
			int rand = UnityEngine.Random.Range(0, 10);
			if(rand < 5)
			{
				block.ChangeColor(TBlockColor.Bomb1);
			}
			else if(rand < 9)
			{
				block.ChangeColor(TBlockColor.Bomb2);
			}
			else
			{
				block.ChangeColor(TBlockColor.Bomb3);
			}
			
			FlyEffectManager.Singleton.AddPartile(CapsConfig.AddSpecialEffect, string.Empty, m_blockArea.GetXPos(pos.x), m_blockArea.GetYPos(pos.x, pos.y), m_effectsPool, 0f, 1);
		});
	}

}
