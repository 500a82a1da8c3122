/*
 * Builds, repositions and destroys the sprites that draw one board cell at (m_x, m_y): base tile,
 * flash, ice, an overlay slot (cream, stone, flower or other power-down), box, cage, ropes, a
 * multicolour block, transporter and portal objects. A constructor runs Init, which stores the
 * cell coordinates and fills shared prefab templates on the GridSpritesInstance. Refresh then
 * rebuilds the layers from the playing stage data, and later calls adjust single layers as hit
 * points change. Highlighting raises layer depths by 10000 and HideHighLight lowers them again.
 * Moving cells hand their layers over through a partial copy and ResetByAutoMove.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridSprites
{
	/// <summary>
	/// Set by SetHighLight and SetBlockHighLight and cleared by HideHighLight; while it is false,
	/// HideHighLight returns without touching any depth.
	/// </summary>
	public bool IsHighLight;
	/// <summary>
	/// Base grid tile; Refresh places it at the cell position with depth 0.
	/// </summary>
	public GridSpriteLayer layer0;
	public UISprite layerFish;
	public UISprite layerTranspoter;
	public FramedSprite transpoterFramedSprite;
	public GridSpriteLayer layerTranspoterGrid;
	public GridSpriteLayer layerIce;
	public UISprite layerFlash;
	/// <summary>
	/// Single overlay slot shared by cream, stone, flower and other power-down sprites, so creating
	/// one kind replaces whatever the field held.
	/// </summary>
	public GridSpriteLayer layer1;
	public Transform layerMultiColor;
	public UISprite layerBox;
	public UISprite layerCage;

	/// <summary>
	/// Indexed by (int)TDirection, so the four slots follow the declaration order of that enum.
	/// </summary>
	public UISprite[] ropes = new UISprite[4];

	public bool hasFish = false;

	public GameObject portal;
	public GameObject portal2;
	public GameObject fruitExit;
	int m_x;
	int m_y;
	GridData m_gridData;
	BlockArea m_blockArea;
	IBlockAreaGame m_blockAreaGame;
	GameObject gameAreaObject;
	GridSpritesInstance m_gridSpriteInstance;
	Transform m_gridParent;

	/// <summary>
	/// Both public constructors pass one object as both the BlockArea and the IBlockAreaGame
	/// argument of Init.
	/// </summary>
	public GridSprites(BlockAreaGame blockArea, int x, int y, GridData gridData) {
		Init (blockArea, blockArea, blockArea.gridSpritesInstance, x, y, gridData);
	}

	public GridSprites(BlockAreaAIDebug blockArea, int x, int y, GridData gridData) {
		Init (blockArea, blockArea, blockArea.gridSpritesInstance, x, y, gridData);
	}

	/// <summary>
	/// Copies only the references to layer1, layerTranspoterGrid, layerMultiColor and layerBox;
	/// coordinates, block area and templates stay at their defaults. These are the same four fields
	/// that ResetByAutoMove reads from autoMove.gridSpriteCopy.
	/// </summary>
	public GridSprites (GridSprites copy) {
		this.layer1 = copy.layer1;
		this.layerTranspoterGrid = copy.layerTranspoterGrid;
		this.layerMultiColor = copy.layerMultiColor;
		this.layerBox = copy.layerBox;
	}

	/// <summary>
	/// Must run before any other method, since every later call positions sprites through
	/// m_blockAreaGame and m_blockArea and clones from m_gridSpriteInstance.
	/// </summary>
	void Init(BlockArea blockArea, IBlockAreaGame blockAreaGame, GridSpritesInstance gridSpriteInstance, int x, int y, GridData gridData) {
		this.m_gridSpriteInstance = gridSpriteInstance;
		this.m_x = x;
		this.m_y = y;
		this.m_gridData = gridData;
		this.m_blockArea = blockArea;
		this.m_blockAreaGame = blockAreaGame;

		this.gameAreaObject = m_blockAreaGame.GetGameAreaObject ();
		m_gridParent = gameAreaObject.transform.FindChild("GridPool");

		// The templates live on the shared GridSpritesInstance and are looked up only while still
		// null, so the first cell built does the searches and later cells reuse the results.
		if( m_gridSpriteInstance.gridInstance == null ) {
			m_gridSpriteInstance.gridInstance = gameAreaObject.transform.FindChild ("GridPool/GridInstance").gameObject;
		}

		if( m_gridSpriteInstance.gridImg == null ) {
			// The grid image is searched under GameState.Instance.GameArea, not under the game
			// area object fetched above.
			Transform gridBg = GameState.Instance.GameArea.transform.FindChild("GridBgPanel");
			m_gridSpriteInstance.gridImg =  (gridBg.transform.FindChild("GameZoneGrid").gameObject);
		}

		if( m_gridSpriteInstance.rope == null ) {
			m_gridSpriteInstance.rope = GameState.Instance.GameArea.transform.FindChild ("CapsPool/Rope").gameObject;
		}
	}



	/// <summary>
	/// Tears down every object this cell owns. ReleasePortal also destroys layerTranspoterGrid and
	/// layerTranspoter and nulls them, so the later checks for those fields find nothing left.
	/// transpoterFramedSprite is only dropped, not destroyed.
	/// </summary>
	public void DestoryLayers() {
		DestroyGridSpriteLayer (ref this.layer0);
		DestroyGridSpriteLayer (ref this.layer1);

		DestroySprite (ref this.layerFlash);
		DestroyGridSpriteLayer (ref this.layerIce);

		this.ReleasePortal ();

		DestroySprite (ref this.layerTranspoter);
		DestroySprite (ref this.layerFish);

		ReleaseFruitExit();

		if (this.layerMultiColor != null) {
			GameObject.Destroy (this.layerMultiColor.gameObject);
			this.layerMultiColor = null;
		}

		if (this.layerTranspoterGrid != null) {
			GameObject.Destroy (this.layerTranspoterGrid.gameObject);
			this.layerTranspoterGrid = null;
		}

		this.transpoterFramedSprite = null;

		for (int i = 0 ; i < ropes.Length ; i++){
			DestroySprite(ref this.ropes[i]);
		}

		DestroySprite (ref this.layerBox);

		DestroySprite (ref this.layerCage);
	}

	/// <summary>
	/// Taking the field by ref lets the helper null the caller's own field, so a later null check
	/// sees the layer as gone even though Unity destroys the object only at the end of the frame.
	/// </summary>
	private void DestroySprite(ref UISprite sprite){
		if (sprite != null) {
			GameObject.Destroy (sprite.gameObject);
			sprite = null;
		}
	}

	private void DestroyGridSpriteLayer( ref GridSpriteLayer layer ){
		if (layer != null) {
			GridSpriteLayer.Destroy(layer);
			layer = null;
		}
	}

	public void RemoveMultiColor(){
		if (layerMultiColor != null) {
			GameObject.Destroy(layerMultiColor.gameObject);
			layerMultiColor = null;
		}
	}

	/// <summary>
	/// Creates the multicolour block once from its template, then on each call re-places it, resets
	/// depths and rebuilds the colour slices from the stage's FixedMultiBlock entry for this cell.
	/// </summary>
	public void UpdateMultiColor() {
		if( layerMultiColor == null ) {
			GameObject go = GameObject.Instantiate(m_gridSpriteInstance.multiColorInstance.gameObject);
			// Parented beside the cap instance and scaled by the block scale, so it matches the
			// size of the caps.
			go.transform.parent = m_blockAreaGame.GetCapInstance().parent;
			Vector3 scale = new Vector3(m_blockArea.BlockScaleX, m_blockArea.BlockScaleY);
			go.transform.localScale = scale;
			go.SetActive(true);
			layerMultiColor = go.transform;
		}

		Transform multiColorTransform = this.layerMultiColor;

		// Y is negated because rows are counted downward while local Y grows upward.
		multiColorTransform.localPosition = new Vector3(m_blockAreaGame.GetXPosF(m_x), -m_blockAreaGame.GetYPosF(m_y));


		UISprite frame = multiColorTransform.FindChild<UISprite>("Frame");
		List<UISprite> spriteList = new List<UISprite>();
		for( int i=0; i<3; i++ ) {
			// Assumes the first three children of the template are the colour slices. Slices sit
			// one step above the frame: for row 3, slices get 36 and the frame gets 35.
			spriteList.Add(multiColorTransform.GetChild(i).GetComponent<UISprite>());
			spriteList[i].depth = m_y * 10 + 6;
			frame.depth = m_y * 10 + 5;
		}

		StageData stageData = m_blockArea.PlayingStageData;

		// The per-cell data is created lazily; the read below relies on InitMultiBlock having
		// filled FixedMultiBlock[m_x, m_y].
		if( stageData.FixedMultiBlock == null || stageData.FixedMultiBlock[m_x,m_y] == null ) {
			m_blockAreaGame.InitMultiBlock(m_x, m_y);
		}

		StageBlockMulti stageBlockMulti = stageData.FixedMultiBlock[m_x,m_y];

		for( int i=0; i<spriteList.Count; i++ ) {
			// Slices beyond the number of colours are hidden, and at most three colours are shown.
			// Each sprite name is the colour's integer value appended to "MultiColor3_".
			if( i < stageBlockMulti.colors.Count ) {
				spriteList[i].gameObject.SetActive(true);
				spriteList[i].spriteName = "MultiColor3_" + TypeExtend.ToInt(stageBlockMulti.colors[i]);
			}
			else {
				spriteList[i].gameObject.SetActive(false);
			}
		}

		// Three colours fill a third each, with the second and third slices turned by -120 and
		// +120 degrees. Two colours fill half each, with the second turned 180 degrees and
		// flipped. Any other count gives the first slice a full fill.
		if( stageBlockMulti.colors.Count == 3 ) {
			for( int i=0; i <spriteList.Count; i++ ) {
				spriteList[i].fillAmount = 0.33333334f;
			}
			spriteList[1].transform.localRotation = Quaternion.Euler(0, 0, -120);
			spriteList[1].flip = UIBasicSprite.Flip.Nothing;
			spriteList[2].transform.localRotation = Quaternion.Euler(0, 0, 120);
		}
		else if( stageBlockMulti.colors.Count == 2 ) {
			for( int i=0; i <2; i++ ) {
				spriteList[i].fillAmount = 0.5f;
			}
			spriteList[1].transform.localRotation = Quaternion.Euler(0, 0, 180);
			spriteList[1].flip = UIBasicSprite.Flip.Vertically;
		}
		else {
			spriteList[0].fillAmount = 1.0f;
		}
	}

	/// <summary>
	/// Fades the flash from half opacity down to none over CapsConfig.GridFlashTime. With a flash
	/// time of 1 and time 0.5, alpha is 0.5 * (1 - 0.5) = 0.25. Does nothing if Refresh has not
	/// created the flash sprite.
	/// </summary>
	public void UpdateFlash(float time) {
		if( layerFlash == null ) return ;

		if( !layerFlash.gameObject.activeSelf ) 
			layerFlash.gameObject.SetActive (true);

		layerFlash.color = new Color(1, 1, 1, 0.5f*(1-(time/CapsConfig.GridFlashTime)));

		// Setting the colour alone may not push a redraw, so the sprite is marked changed.
		layerFlash.MarkAsChanged ();
	}

	/// <summary>
	/// Replaces the overlay with a fresh cream sprite parented beside the caps, not under the grid
	/// pool, and sets the animator's "born" bool.
	/// </summary>
	public void CreateCream(){
		GridSpriteLayer.Destroy(this.layer1);

		this.layer1 = new GridSpriteLayer (m_gridSpriteInstance.GetCreamInstance(), "Cream_" + this.m_x + "_" + this.m_y);
		this.layer1.spriteName = "Cream1";
		this.SetGridLayer1Parent (this.m_x, this.m_y, this.m_blockAreaGame.GetCapInstance().parent, SpritesDepth.Cream);
		this.layer1.gameObject.SetActive (true);
		Animator animator = this.layer1.gameObject.GetComponent<Animator> ();
		animator.SetBool ("born", true);
	}

	/// <summary>
	/// Places layer1 at (x, y) with a fixed 68x68 size. Its depth is the base depth of the cell's
	/// own row, m_y, plus the SpritesDepth offset, so overlays in lower rows draw above those in
	/// upper rows.
	/// </summary>
	void SetGridLayer1Parent(int x, int y, Transform parent, SpritesDepth depth) {
		if( layer1 != null ) {
			layer1.transform.parent = parent;
			layer1.transform.localPosition = new Vector3(m_blockAreaGame.GetXPosF(x), -m_blockAreaGame.GetYPosF(y), 0);
			layer1.transform.localScale = new Vector3(m_blockArea.BlockScaleX, m_blockArea.BlockScaleY, 1);
			layer1.width = 68;
			layer1.height = 68;
			layer1.depth = GameUtil.GetBaseDepth(m_y) + (int)depth;
			layer1.gameObject.SetActive (true);
		}
	}

	public void Refresh() {
		// Ice, flash, base, layer1, box, cage and ropes are destroyed first so the code below always
		// rebuilds them; the multicolour layer is kept and reused by UpdateMultiColor.
		DestroyGridSpriteLayer (ref layer0);
		DestroyGridSpriteLayer (ref layer1);
		DestroySprite (ref layerFlash);
		DestroyGridSpriteLayer (ref layerIce);
		DestroySprite (ref layerBox);
		DestroySprite (ref layerCage);
		for (int i = 0 ; i < ropes.Length ; i++){
			DestroySprite(ref this.ropes[i]);
		}

		GameObject go = null;
		if( layer0 == null ) {
			// layer0 and layerFlash were just destroyed and nulled, so these null checks always
			// rebuild them.
			layer0 = new GridSpriteLayer(m_gridSpriteInstance.gridImg.gameObject, "Grid("+m_x+","+m_y+")");	
			layer0.transform.localScale = 
				m_gridSpriteInstance.gridInstance.transform.localScale;
			layer0.gameObject.SetActive(true);
		}

		if( layerFlash == null ) {
			// The flash is cloned beside the grid template and then re-parented to the grid pool
			// at the cell position.
			go = Util.CopyObject(m_gridSpriteInstance.gridFlashInstance.gameObject, m_gridSpriteInstance.gridInstance.transform.parent);

			layerFlash = go.GetComponent<UISprite>();
			layerFlash.transform.parent = m_gridParent;
			layerFlash.transform.localPosition = 
				new Vector3(m_blockAreaGame.GetXPosF(m_x), -m_blockAreaGame.GetYPosF(m_y), 0);
			layerFlash.spriteName = "GridFlash";
			layerFlash.gameObject.name = "GridFlash";
		}

		// Reads the stage from GameLogic.Singleton, while UpdateMultiColor reads
		// m_blockArea.PlayingStageData.
		StageData stageData = GameLogic.Singleton.PlayingStageData;

		// Ice is checked before double ice, so a cell carrying both flags gets the single-ice
		// branch.
		if( stageData.CheckGridFlag(m_x, m_y, GridFlag.Ice) ) {
			if( layerIce == null ) {
				layerIce = new GridSpriteLayer(m_gridSpriteInstance.gridInstance, "GridIce("+m_x+","+m_y+")");
				RefreshIceLayerSprite();

				if(stageData.BearGameList.Count > 0) {
					for( int i = 0 ; i < stageData.BearGameList.Count ; i++){
						BearData bearData = stageData.BearGameList[i];
						// Position.ToInt packs the coordinates into the integer form stored in
						// each bear's LeftUpsideBlock.
						if(bearData.LeftUpsideBlock.Contains(Position.ToInt(m_x,m_y))){
							RefreshIceLayerSprite();
						}
					}
				}
				
				SetGridIceParam();
			}
		}
		else if( stageData.CheckGridFlag(m_x, m_y, GridFlag.IceDouble) ) {
			if( layerIce == null ) {
				layerIce = new GridSpriteLayer(m_gridSpriteInstance.gridInstance, "GridIce("+m_x+","+m_y+")");
				layerIce.spriteName = "IceDouble";
				SetGridIceParam();
				layerIce.width = (int)GameUtil.BlockWidth;
				layerIce.height = (int)GameUtil.BlockHeight;
			}
		}
		else if( layerIce != null ) {
			layerIce.gameObject.SetActive(false);
		}

		if( layer0 != null ) {
			layer0.transform.localPosition = new Vector3(m_blockAreaGame.GetXPosF(m_x), -m_blockAreaGame.GetYPosF(m_y), 0);
			layer0.depth = 0;
		}

		PowerDownEnum powerDownEnum = stageData.GetPowerDown(m_x, m_y);

		// Map values are hit points and choose the frame name: a BoxMap value of 2 gives "Box2".
		// Cells with a box or cream are reported to the block area with
		// SetBlockBoxOrCreamState(false).
		if( stageData.BoxMap[m_x, m_y] != 0) {
			layerBox = CreateLayerUISprite("Box", "Box"+stageData.BoxMap[m_x, m_y], SpritesDepth.Box);
			m_blockArea.SetBlockBoxOrCreamState(m_x, m_y, false);
		}

		if( stageData.CageMap[m_x, m_y] != 0) {
			layerCage = CreateLayerUISprite("Cage", "Cage"+stageData.CageMap[m_x, m_y], SpritesDepth.Cage);
		}

		if( stageData.CreamMap[m_x, m_y] != 0) {
			layer1 = new GridSpriteLayer (m_gridSpriteInstance.GetCreamInstance(), "Cream1("+m_x+","+m_y+")");
			SetGridLayer1Parent(m_x, m_y, m_gridParent, SpritesDepth.Cream);
			layer1.MakePixelPerfect ();
			m_blockArea.SetBlockBoxOrCreamState (m_x, m_y, false);
		}

		// The range checks depend on the declaration order of PowerDownEnum. Stones take their
		// frame from the cell's HP, so HP 3 gives "Stone1HP3".
		if( powerDownEnum >= PowerDownEnum.Stone1 && powerDownEnum <= PowerDownEnum.Stone6 ) {
			layer1 = new GridSpriteLayer(m_gridSpriteInstance.powerDownInstance, "Stone("+m_x+","+m_y+")");

			string stoneSpriteName = "Stone1HP"+m_gridData.HP;
													
			layer1.spriteName = stoneSpriteName;
			SetGridLayer1Parent(m_x, m_y, m_gridParent, SpritesDepth.PowerDown);
		}
		else if( powerDownEnum == PowerDownEnum.Flower ) {
			layer1 = new GridSpriteLayer(m_gridSpriteInstance.GetFlowerInstance(), "Flower("+m_x+","+m_y+")");
			// The flower kind uses the "Cow" frame.
			layer1.spriteName = "Cow";
			SetGridLayer1Parent(m_x, m_y, m_gridParent, SpritesDepth.PowerDown);
			layer1.MakePixelPerfect();
		}
		else if( powerDownEnum == PowerDownEnum.MultiColor ) {
			UpdateMultiColor();
		}
		else if( powerDownEnum == PowerDownEnum.None || powerDownEnum == PowerDownEnum.CageOld || powerDownEnum == PowerDownEnum.CageDoubleOld ) {
		}
		else if( powerDownEnum >= PowerDownEnum.Super1 && powerDownEnum <= PowerDownEnum.Super6 ) {
		}
		else {
			// Any kind not handled above uses its enum name as the sprite frame name and is
			// parented beside the grid template.
			string spriteName = powerDownEnum.ToString();
			layer1 = new GridSpriteLayer(m_gridSpriteInstance.powerDownInstance, spriteName+"("+m_x+","+m_y+")");
			layer1.spriteName = spriteName;
			SetGridLayer1Parent(m_x, m_y, m_gridSpriteInstance.gridInstance.transform.parent, SpritesDepth.PowerDown);
		}

        // Walks the directions from EDir_Up while the value still indexes ropes. Right and Down
        // are skipped, so this loop creates only Up and Left ropes.
        for (TDirection d = TDirection.EDir_Up; (int)d < ropes.Length; d++)
        {
            if (d == TDirection.EDir_Right || d == TDirection.EDir_Down)
            {
                continue;
            }

            // RopeMap is indexed first by direction, then by cell.
            if (stageData.RopeMap[(int)d][m_x, m_y])
            {
                UISprite rope = UIToolkits.Instantiate(m_gridSpriteInstance.rope.gameObject).transform.GetComponent<UISprite>();
                rope.gameObject.SetActive(true);
                rope.transform.parent = m_blockAreaGame.GetCapInstance().transform.parent;
                rope.transform.localPosition = new Vector3(m_blockAreaGame.GetXPosF(m_x), -m_blockAreaGame.GetYPosF(m_y));
                rope.transform.localScale = m_blockAreaGame.GetCapInstance().transform.localScale;
                rope.transform.localEulerAngles = Vector3.zero;
                rope.name = "Rope(" + m_x + "," + m_y + ")" + d.ToString();

                if (d == TDirection.EDir_Up)
                {
                    // An Up rope sits on the cell's top edge, half a block height above the
                    // centre: with a 68 pixel block, 34 above.
                    rope.transform.LocalPositionY(rope.transform.localPosition.y + m_blockArea.CurBlockHeight / 2);
                }
                else if (d == TDirection.EDir_Down)
                {
                    rope.transform.LocalPositionY(rope.transform.localPosition.y - m_blockArea.CurBlockHeight / 2);
                }
                else if (d == TDirection.EDir_Left)
                {
                    // A Left rope is turned 90 degrees to lie along the left edge and moved half a
                    // block width to the left.
                    rope.transform.localEulerAngles = new Vector3(0, 0, 90);
                    rope.transform.LocalPositionX(rope.transform.localPosition.x - m_blockArea.CurBlockWidth / 2);

                }
                else if (d == TDirection.EDir_Right)
                {
                    rope.transform.localEulerAngles = new Vector3(0, 0, 90);
                    rope.transform.LocalPositionX(rope.transform.localPosition.x + m_blockArea.CurBlockWidth / 2);
                }

                ropes[(int)d] = rope;
            }
        }
    }

	/// <summary>
	/// Switches the box to the frame for the remaining hit points, or destroys it once hp reaches 0
	/// or below. Does nothing when the cell has no box sprite.
	/// </summary>
	public void RefreshBoxLayer(int hp) {
		if( layerBox != null) {
			if(hp > 0) {
				layerBox.spriteName = "Box"+hp;
			}
			else {
				DestroySprite(ref layerBox);
			}
		}
	}

	/// <summary>
	/// Same rule as RefreshBoxLayer for the cage sprite and its "Cage" frames.
	/// </summary>
	public void RefreshCageLayer(int hp) {
		if( layerCage != null) {
			if(hp > 0) {
				layerCage.spriteName = "Cage"+hp;
			}
			else {
				DestroySprite(ref layerCage);
			}
		}
	}

	/// <summary>
	/// Clones the power-down template beside the grid template and sizes it to the current block
	/// size. It uses the same row-based depth rule as SetGridLayer1Parent.
	/// </summary>
	UISprite CreateLayerUISprite(string name, string spriteName, SpritesDepth depth) {
		GameObject go = Util.CopyObject(m_gridSpriteInstance.powerDownInstance, m_gridSpriteInstance.gridInstance.transform.parent);
		go.gameObject.SetActive(true);
		UISprite sprite = go.GetComponent<UISprite>();
		sprite.name = name+"("+m_x+","+m_y+")";
		sprite.spriteName = spriteName;
		sprite.transform.localPosition = new Vector3(m_blockAreaGame.GetXPosF(this.m_x), -m_blockAreaGame.GetYPosF(this.m_y), 0); 
		sprite.depth = (int)depth + GameUtil.GetBaseDepth(m_y);
		sprite.width = (int)m_blockArea.CurBlockWidth;
		sprite.height = (int)m_blockArea.CurBlockHeight;
		return sprite;
	}

	/// <summary>
	/// Needs layerIce to exist. If neither ice flag is set, the frame name stays as it was and only
	/// the size is reset.
	/// </summary>
	public void RefreshIceLayerSprite() {
		if( GameLogic.Singleton.PlayingStageData.CheckGridFlag(m_x, m_y, GridFlag.Ice) ) {
			layerIce.spriteName = "Ice";
		}
		else if( GameLogic.Singleton.PlayingStageData.CheckGridFlag(m_x, m_y, GridFlag.IceDouble) ) {
			layerIce.spriteName = "IceDouble";
		}
		layerIce.width = (int)GameUtil.BlockWidth;
		layerIce.height = (int)GameUtil.BlockHeight;
	}

	void SetGridIceParam() {
		// One factor from the width scales both axes: a current block width of 51 against a base
		// width of 68 gives 0.75.
		float scale = m_blockArea.CurBlockWidth/GameUtil.BlockWidth;

		layerIce.depth = 4;
		layerIce.transform.localPosition = new Vector3(m_blockAreaGame.GetXPosF(this.m_x), -m_blockAreaGame.GetYPosF(this.m_y), 0);
		layerIce.transform.localScale = new Vector3(scale, scale, 1);
	}

	/// <summary>
	/// Raises the board-level layers by 10000, then the block-level ones through SetBlockHighLight.
	/// The below-10000 guard stops repeated calls from stacking the offset.
	/// </summary>
	public void SetHighLight() {
		IsHighLight = true;

		if( this.layer0 != null && this.layer0.depth < 10000 )
			this.layer0.depth += 10000;

		if( this.layerIce != null && this.layerIce.depth < 10000 )
			this.layerIce.depth += 10000;

		if( this.layerTranspoter != null && this.layerTranspoter.depth < 10000 )
			this.layerTranspoter.depth += 10000;

		if( this.layerFish != null && this.layerFish.depth < 10000 )
			this.layerFish.depth += 10000;

		if( this.layerTranspoterGrid != null && this.layerTranspoterGrid.depth < 10000 )
			this.layerTranspoterGrid.depth += 10000;

		SetBlockHighLight();
	}

	/// <summary>
	/// Raises only the overlay, box and cage, for callers that highlight the block but not its
	/// tile.
	/// </summary>
	public void SetBlockHighLight() {
		IsHighLight = true;

		if( this.layer1 != null && this.layer1.depth < 10000 )
			this.layer1.depth += 10000;

		if( this.layerBox != null && this.layerBox.depth < 10000 )
			this.layerBox.depth += 10000;

		if( this.layerCage != null && this.layerCage.depth < 10000 )
			this.layerCage.depth += 10000;
	}

	public void HideHighLight() {
		if( !IsHighLight )
			return;
		IsHighLight = false;
		
		// Only depths of 10000 and above are lowered, so layers created after highlighting keep
		// their normal depth; the base grid at depth 0 is raised to exactly 10000 and comes back.
		if( this.layer0 != null && this.layer0.depth >= 10000 )
			this.layer0.depth -= 10000;
		
		if( this.layer1 != null && this.layer1.depth > 10000 )
			this.layer1.depth -= 10000;
		
		if( this.layerIce != null && this.layerIce.depth > 10000 )
			this.layerIce.depth -= 10000;
		
		if( this.layerTranspoter != null && this.layerTranspoter.depth > 10000 )
			this.layerTranspoter.depth -= 10000;
		
		if( this.layerFish != null && this.layerFish.depth > 10000 )
			this.layerFish.depth -= 10000;

		if( this.layerTranspoterGrid != null && this.layerTranspoterGrid.depth > 10000 )
			this.layerTranspoterGrid.depth -= 10000;
		
		if( this.layerBox != null && this.layerBox.depth > 10000 )
			this.layerBox.depth -= 10000;
		
		if( this.layerCage != null && this.layerCage.depth > 10000 )
			this.layerCage.depth -= 10000;
	}

	/// <summary>
	/// Takes over the four layers carried by a moving block and moves their depths to the
	/// destination row. The row offset depth % 100 is kept and the new base is added, so an offset
	/// of 34 on a row whose base is 1300 becomes 1334. The highlight offset of 10000 is dropped
	/// along the way.
	/// </summary>
	public void ResetByAutoMove(AutoMoveBlock autoMove) {
		this.layer1 = autoMove.gridSpriteCopy.layer1;
		this.layerMultiColor = autoMove.gridSpriteCopy.layerMultiColor;
		this.layerBox = autoMove.gridSpriteCopy.layerBox;
		this.layerTranspoterGrid = autoMove.gridSpriteCopy.layerTranspoterGrid;

		int baseDepth = GameUtil.GetBaseDepth (autoMove.to.y);

		if (this.layer1 != null) {
			this.layer1.depth = this.layer1.depth % 100 + baseDepth;
		}

		if (this.layerBox != null) {
			this.layerBox.depth = this.layerBox.depth % 100 + baseDepth;
		}

		// The box and cream hit points travel with the block, so they are written into the stage
		// maps at the destination cell.
		m_blockArea.PlayingStageData.BoxMap [autoMove.to.x, autoMove.to.y] = autoMove.boxHp;
		m_blockArea.PlayingStageData.CreamMap [autoMove.to.x, autoMove.to.y] = autoMove.creamHp;
	}

	/// <summary>
	/// Prefers the base tile's transform and falls back to the overlay. Returns null when neither
	/// exists.
	/// </summary>
	public Transform GetLayerTrans() {
		if( this.layer0 != null && this.layer0.transform != null )
			return this.layer0.transform;

		if( this.layer1 != null && this.layer1.transform != null )
			return this.layer1.transform;

		return null;
	}

	/// <summary>
	/// Instantiated under the grid pool at the cell position with unit scale.
	/// </summary>
	public void CreateFruitExit(GameObject fruitObj) {
		fruitExit = GameObject.Instantiate (fruitObj);
		fruitExit.transform.parent = m_gridParent;
		fruitExit.transform.localPosition = new Vector3(m_blockAreaGame.GetXPosF(m_x), -m_blockAreaGame.GetYPosF(m_y), 0);
		fruitExit.transform.localScale = new Vector3(1,1,1);
	}

	public void ReleaseFruitExit() {
		if( fruitExit != null ){
			GameObject.Destroy(fruitExit);
			fruitExit = null;
		}
	}

	/// <summary>
	/// Along with both portal objects, this also destroys the transporter grid and transporter
	/// sprite, so DestoryLayers relies on it for those two layers.
	/// </summary>
	public void ReleasePortal() {
		if (portal != null) {
			GameObject.Destroy(portal);
			portal = null;
		}

		if (portal2 != null) {
			GameObject.Destroy(portal2);
			portal2 = null;
		}

		if (layerTranspoterGrid != null) {
			GridSpriteLayer.Destroy (layerTranspoterGrid);
			layerTranspoterGrid = null;
		}
		
		if (layerTranspoter != null) {
			GameObject.Destroy( layerTranspoter.gameObject );
			layerTranspoter = null;
		}
	}

	/// <summary>
	/// Scales the same four layers that the copy constructor carries. The given scale is multiplied
	/// by BlockScaleX on every axis.
	/// </summary>
	public void SetScaleTransporter(Vector3 scale) {
		if( this.layer1 != null ) {
			this.layer1.SetScale(scale * m_blockArea.BlockScaleX);
		}

		if( this.layerTranspoterGrid != null ) {
			this.layerTranspoterGrid.SetScale(scale * m_blockArea.BlockScaleX);
		}

		if( this.layerMultiColor != null ) {
			this.layerMultiColor.localScale = scale * m_blockArea.BlockScaleX;
		}

		if( this.layerBox != null ) {
			this.layerBox.transform.localScale = scale * m_blockArea.BlockScaleX;
		}
	}

	/// <summary>
	/// Moves those same four layers to one shared local position.
	/// </summary>
	public void SetPositionTransporter(Vector3 pos) {
		if( this.layer1 != null ) {
			this.layer1.transform.localPosition = pos;
		}
		
		if( this.layerTranspoterGrid != null ) {
			this.layerTranspoterGrid.transform.localPosition = pos;
		}

		if( this.layerMultiColor != null ) {
			this.layerMultiColor.transform.localPosition = pos;
		}

		if( this.layerBox != null ) {
			this.layerBox.transform.localPosition = pos;
		}
	}
}
