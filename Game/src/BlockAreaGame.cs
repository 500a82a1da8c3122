/*
 * Lays out a board of block cells on screen and converts between grid cells and screen
 * coordinates. The constructor finds template transforms under the game area's CapsPool. Init
 * fetches the game UI windows, shrinks the block size to fit a 610-pixel height and the screen
 * width minus 320, and then sets the static origin Pos that centers the board. It then builds a
 * background GridSprites for each cell the stage grid marks nonzero. Later methods walk that
 * background array to release, hide or decorate cells, place fish sprites and pick random reward
 * cells. Every coordinate helper reads Pos and the current block size, so the helpers give correct
 * positions only after Init has run.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class BlockAreaGame : BlockArea, IBlockAreaGame{

	public GameObject gameAreaObject;

	public Transform capInstance;
	public Transform blockLightInstance;
	public Transform blockSprite;
	public Transform blockHp;
	protected Transform m_capsPool;
	private Transform m_gridFish;
	private UISprite gridInstance;
	protected GameZone m_gameZone;
	protected GameTransporter m_gameTransporter;
	public GridSpritesInstance gridSpritesInstance;
	/// <summary>
	/// Indexed by absolute grid coordinates over the whole board, not offset by BlockXStart or
	/// BlockYStart; cells whose stage GridData is zero stay null, so loops over it null-check
	/// first.
	/// </summary>
	protected GridSprites[,] m_gridBackImage= new GridSprites[GameUtil.BlockCountX,GameUtil.BlockCountY];
	/// <summary>
	/// Refilled by GenStepRewardList; each entry is a distinct cell.
	/// </summary>
	public List<Position> stepRewardList = new List<Position>();

	protected UIBloomingTime m_bloomingTimeUI;
	protected UIWindow m_showTimeUI;
	protected UIGameHead m_gameHead;
	protected UIFTUENew m_ftue;
	protected UIGameMenu m_gameMenu;

	/// <summary>
	/// Static, so it is shared by every instance and overwritten by each Init. It is shifted back
	/// by BlockXStart and BlockYStart columns and rows so that absolute cell indices can be used
	/// directly in the position helpers.
	/// </summary>
	public static Vector2 Pos = new Vector2();

	public BlockAreaGame()
	{
		gameAreaObject = GameState.Instance.GameArea;
		m_gameTransporter = new GameTransporter(this);
		gridSpritesInstance = new GridSpritesInstance(gameAreaObject);
		m_capsPool = gameAreaObject.transform.FindChild("CapsPool");
		capInstance = m_capsPool.FindChild("CapInstance");
		blockLightInstance = m_capsPool.FindChild("BlockLight");
		blockSprite = m_capsPool.FindChild("BlockSprite");
		blockHp = m_capsPool.FindChild("BlockHP");
		// Only the template itself is deactivated here.
		capInstance.gameObject.SetActive (false);
	}

	public virtual void PlayAutoResortEffect()
	{
	}

	public virtual void ClearHelpPoint()
	{
	}

	public virtual bool Help()
	{
		return false;
	}

	public virtual void ShowHelpAnim()
	{
	}

	public virtual bool DropDown()
	{
		return false;
	}

	public override void Init(){
		base.Init();
		// 加载Game界面
		if (m_gameHead == null) {
			m_gameHead = UIWindowManager.Singleton.GetUIWindow<UIGameHead>();
		}

		// 加载新手引导界面
		if (m_ftue == null) {
			m_ftue = UIWindowManager.Singleton.GetUIWindow<UIFTUENew>();
		}

		if(m_bloomingTimeUI == null){
			m_bloomingTimeUI = UIWindowManager.Singleton.GetUIWindow<UIBloomingTime>();
		}

		if (m_gameMenu == null) {
			m_gameMenu = UIWindowManager.Singleton.GetUIWindow<UIGameMenu>();
		}

		var targetUI = UIWindowManager.Singleton.GetUIWindow<UIStageTarget>();

		if (m_showTimeUI == null)
		{
			m_showTimeUI = UIWindowManager.Singleton.CreateWindow("UIShowTime", UIWindowManager.Anchor.Center, true, true);
			var tBg = m_showTimeUI.mUIObject.transform.FindChild<UISprite>("Body/Bg");
			tBg.width = CastleApplication.Singleton.Width;
		}
		// Height is limited first. For example, 10 rows at a block height of 70 gives 700, which
		// is over 610, so the height becomes 61 and the width is rescaled to keep GameUtil's block
		// aspect ratio.
		float tMaxTotalHeight =CurBlockHeight * (BlockYEnd - BlockYStart + 1);
		if(tMaxTotalHeight > 610){
			CurBlockHeight = 610 * 1.0f / (BlockYEnd - BlockYStart+1);  
			CurBlockWidth = GameUtil.BlockWidth * CurBlockHeight / GameUtil.BlockHeight;
		}
		float tMaxTotalWidth = CurBlockWidth * (BlockXEnd - BlockXStart + 1);
		// The width check runs second and can only shrink blocks further, so the height limit
		// above still holds afterwards.
		if(tMaxTotalWidth > CastleApplication.Singleton.Width - 320){
			CurBlockWidth = (CastleApplication.Singleton.Width - 320) * 1.0f / (BlockXEnd - BlockXStart + 1);  
			CurBlockHeight = GameUtil.BlockHeight * CurBlockWidth / GameUtil.BlockWidth;
		}
		if(gridInstance == null){
			gridInstance = gameAreaObject.transform.FindChild<UISprite>("GridPool/GridInstance");
		}
		// Scale is relative to the template sprite's own size, so the grid template is drawn at
		// exactly one block.
		BlockScaleX = CurBlockWidth / gridInstance.width;
		BlockScaleY = CurBlockHeight / gridInstance.height;
		gridInstance.transform.localScale = new Vector3(BlockScaleX, BlockScaleY, 1);
		// Example: a screen width of 1136, BlockAreaWidth 9, a block width of 60 and BlockXStart 1
		// give (1136 - 540) / 2 - 60 = 238.
		Pos.x = (BaseApplication.BaseSingleton.Width - BlockAreaWidth * CurBlockWidth) / 2 - BlockXStart*CurBlockWidth;
		Pos.y = (BaseApplication.BaseSingleton.Height - BlockAreaHeight * CurBlockHeight) / 2 - BlockYStart*CurBlockHeight;	
		InitBackImages();
	}
	public override void InitSingleton () {
		m_gridFish = GameState.Instance.GameArea.transform.FindChild ("GridPool/GridFish");
	}
		
	public void InitBackImages()
	{
		for (int x=BlockXStart; x<=BlockXEnd; x++)
		{
			for (int y=BlockYStart; y<=BlockYEnd; y++)
			{
				// Cells that are empty in the stage grid get no background object.
				if (GlobalVars.CurStageData.GridData[x,y]==0)
					continue;
				m_gridBackImage[x,y]=new GridSprites(this,x,y,m_gridDatas[x,y]);
			}
		}
	}

	public void OnDestroyGameUI()
	{
		m_bloomingTimeUI = null;
		m_showTimeUI = null;
		m_gameHead = null;
		m_ftue = null;
		m_gameMenu = null;
	}

	public void ReleaseBackImages()
	{
		for (int x=BlockXStart; x<=BlockXEnd; x++)
		{
			for (int y=BlockYStart; y<=BlockYEnd; y++)
			{
				if (m_gridBackImage[x,y]!=null) {
					m_gridBackImage[x,y].DestoryLayers();
					m_gridBackImage[x,y]=null;
				}
			}
		}
		// Zone angles are released after all cell backgrounds have been destroyed.
		m_gameZone.ReleaseAngles ();
	}
		
	public void DestoryFruitExitSprites()
	{
		for (int x=BlockXStart; x<=BlockXEnd; x++)
		{
			for (int y=BlockYStart; y<=BlockYEnd; y++)
			{
				if (m_gridBackImage[x,y]!=null)
					m_gridBackImage[x,y].ReleaseFruitExit ();
			}
		}
	}
	public void HideHighLight()
	{
		for (int x = BlockXStart; x <= BlockXEnd; x++) 
		{
			for (int y = BlockYStart; y <= BlockYEnd; y++) 
			{
				if(m_blocks[x,y] != null)
					m_blocks[x,y].HideHighLight (y);
				if (m_gridBackImage [x, y] != null) {
					m_gridBackImage [x, y].HideHighLight ();
				}
			}
		}
	}

	/// <summary>
	/// Collects the cells that have no box or cream and hold a block with no special state. It then
	/// draws up to step of them at random without replacement. If step is zero or less, or there
	/// are no candidates, the list stays empty; if step exceeds the candidates, all of them are
	/// taken in random order.
	/// </summary>
	public void GenStepRewardList(int step)
	{
		stepRewardList.Clear ();
		List<Position> tempList = new List<Position> ();
		for (int x = BlockXStart; x <= BlockXEnd; x++) 
		{
			for (int y = BlockYStart; y <= BlockYEnd; y++) 
			{
				var block = m_blocks [x, y];

				if (PlayingStageData.BoxMap [x, y] > 0 || PlayingStageData.CreamMap [x, y] > 0)
					continue;

				if (block == null || !block.IsNormalBlockNoSpecialState ())
					continue;

				Position p = new Position (x, y);
				tempList.Add (p);
			}
		}

		for (;step>0 && tempList.Count > 0;)
		{
			// The integer Range excludes its upper bound, so rIdx is always a valid index.
			int rIdx = UnityEngine.Random.Range (0, tempList.Count);
			stepRewardList.Add (tempList[rIdx]);
			tempList.RemoveAt(rIdx);
			--step;
		}
	}

	/// <summary>
	/// The prefab is loaded once and shared by every exit created in the loop.
	/// </summary>
	public void ProcessFruitExitSprites()
	{
		var prefab = Resources.Load<GameObject> ("Effects/FruitExit");

		for (int x=BlockXStart; x<=BlockXEnd; x++)
		{
			for (int y=BlockYStart; y<=BlockYEnd; y++)
			{
				if (GameLogic.Singleton.PlayingStageData.GridData [x,y]==0)
					continue;

				// This check guarantees the background exists before CreateFruitExit is called on
				// it, because backgrounds are built only where this grid is nonzero.
				if (GlobalVars.CurStageData.GridData[x,y]==0)
					continue;
				if (GameLogic.Singleton.PlayingStageData.CheckGridFlag (x, y, GridFlag.GiftExit))
				{
					m_gridBackImage[x,y].CreateFruitExit (prefab);
				}
			}
		}
	}

	public void ClearPortalGameObject()
	{
		// Scans the full array rather than the Start..End range, which is harmless because unused
		// cells are null.
		for (int x = 0; x < GameUtil.BlockCountX; x++) {
			for (int y = 0; y < GameUtil.BlockCountY; y++) {
				if(m_gridBackImage[x,y] != null)
				{
					m_gridBackImage [x, y].ReleasePortal ();
				}
			}
		}
	}
		
	/// <summary>
	/// Undoes GenerateFishObject: it destroys the fish sprite stored at each bear's start cell and
	/// clears hasFish on the cells that bear covers. It expects that sprite to exist.
	/// </summary>
	public void ClearGroundFish() {
		for (int i = 0; i < PlayingStageData.BearGameList.Count; i++) {
			BearData data = PlayingStageData.BearGameList [i];
			GameObject.Destroy (m_gridBackImage [data.StartPos.x, data.StartPos.y].layerFish.gameObject);
			for (int j = 0; j < data.LeftUpsideBlock.Count; j++) {
				var pos = Position.CreatePosition (data.LeftUpsideBlock [j]);
				m_gridBackImage [pos.x, pos.y].hasFish = false;
			}
		}
	}

	/// <summary>
	/// Needs m_gridFish from InitSingleton; each bear gets its own clone, parented beside the
	/// template.
	/// </summary>
	public void GenerateFishObject() {
		if (PlayingStageData.BearCount > 0 && PlayingStageData.BearGameList.Count > 0) {
			for (int i = 0; i < PlayingStageData.BearGameList.Count; i++) {
				var data = PlayingStageData.BearGameList [i];
				var fish = GameObject.Instantiate (m_gridFish.gameObject).GetComponent<UISprite>();
				fish.transform.parent = m_gridFish.parent;
				fish.transform.localScale = m_gridFish.localScale;
				fish.depth = 1;
				fish.gameObject.SetActive (true);
				// A range wider than tall is drawn by rotating the sprite 90 degrees, so width and
				// height are swapped. For example, Range (3,1) makes a sprite one block wide and
				// three blocks high, which spans three columns after rotation.
				if (data.Range.x > data.Range.y) {
					fish.width = (int)(CurBlockWidth * data.Range.y);
					fish.height = (int)(CurBlockHeight * data.Range.x);
					fish.spriteName = "FishOnGround";
					fish.pivot = UIWidget.Pivot.BottomLeft;
					fish.transform.localEulerAngles = new Vector3 (0, 0, 90);
					// Local y is negated because grid rows grow downward while the widget's y axis
					// grows upward.
					fish.transform.localPosition = new Vector3 (GetXPos (data.StartPos.x) - CurBlockWidth / 2
						, -GetYPos (data.StartPos.x, data.StartPos.y) - (data.Range.y * 2 - 1) * (CurBlockHeight / 2)
						, 0);
				} else {
					fish.width = (int)(CurBlockWidth * data.Range.x);
					fish.height = (int)(CurBlockHeight * data.Range.y);
					fish.spriteName = "FishOnGround";
					fish.pivot = UIWidget.Pivot.BottomLeft;
					// The unrotated sprite's bottom-left pivot sits at the start cell's left edge
					// and half a block above its center.
					fish.transform.localPosition = new Vector3 (GetXPos (data.StartPos.x) - CurBlockWidth / 2
						, -GetYPos (data.StartPos.x, data.StartPos.y) + CurBlockHeight / 2
						, 0);
				}

				m_gridBackImage [data.StartPos.x, data.StartPos.y].layerFish = fish;

				for (int j = 0; j < data.LeftUpsideBlock.Count; j++) {
					var pos = Position.CreatePosition (data.LeftUpsideBlock [j]);
					m_gridBackImage [pos.x, pos.y].hasFish = true;
				}
			}
		}
	}

	/// <summary>
	/// Returns the pixel center of column x, truncated to int. For example, Pos.x = 100, a width of
	/// 60 and x = 2 give 100 + 120 + 30 = 250.
	/// </summary>
	public int GetXPos (int x) {
		return (int)(Pos.x+ x * CurBlockWidth + CurBlockWidth / 2);
	}

	/// <summary>
	/// The x argument is ignored; the result depends only on y.
	/// </summary>
	public int GetYPos (int x , int y) {
		return (int)(Pos.y+ y * CurBlockHeight + CurBlockHeight / 2);
	}

	public int GetYPos(int y) {
		return (int)(Pos.y + y * CurBlockHeight + CurBlockHeight / 2);
	}

	public int GetXPos(Position pos) {
		return (int)(Pos.x + pos.x * CurBlockWidth + CurBlockWidth / 2);
	}

	public int GetYPos(Position pos) {
		return (int)(Pos.y + pos.y * CurBlockHeight + CurBlockHeight / 2);
	}



	/// <summary>
	/// The float variants skip the int truncation, for smooth placement.
	/// </summary>
	public float GetXPosF(Position pos) {
		return Pos.x + pos.x * CurBlockWidth + CurBlockWidth / 2;
	}

	public float GetYPosF(Position pos) {
		return Pos.y + pos.y * CurBlockHeight + CurBlockHeight / 2;
	}

	public float GetXPosF(int x) {
		return Pos.x+ x * CurBlockWidth + CurBlockWidth / 2;
	}

	public float GetYPosF(int x , int y) {
		return Pos.y+ y * CurBlockHeight + CurBlockHeight / 2;
	}

	public float GetYPosF(int y) {
		return Pos.y + y * CurBlockHeight + CurBlockHeight / 2;
	}

	/// <summary>
	/// Same as GetXPosF but shifted by the configured game-area offset.
	/// </summary>
	public float GetBlockX(int x) {
		return Pos.x + x * CurBlockWidth + CurBlockWidth / 2 + CustomConfig.GameAreaOffset.x;
	}

	public float GetBlockY(int y) {
		return Pos.y + y * CurBlockHeight + CurBlockHeight / 2 + CustomConfig.GameAreaOffset.y;
	}

	/// <summary>
	/// Expects virtual-resolution coordinates with y growing downward. Only x is corrected by the
	/// game area's local position. Points outside the full board return an unavailable position.
	/// Otherwise it estimates a cell by division and returns the candidate whose center is closest,
	/// checking columns ret.x - 1 to ret.x + 1 in rows ret.y - 1 and ret.y.
	/// </summary>
	public Position GetBlockByTouch(int x , int y) {
		x -= (int)GameState.Instance.GameArea.transform.localPosition.x;
		Position ret = new Position ();
		if (x < Pos.x || y < Pos.y || x > Pos.x + CurBlockWidth * GameUtil.BlockCountX || y > Pos.y + CurBlockHeight * GameUtil.BlockCountY) {
			ret.MakeItUnAvailable ();
			return ret;
		}

		ret.x = (int)((x - Pos.x) / CurBlockWidth);
		ret.y = (int)((y - Pos.y) / CurBlockHeight);

		if (ret.y >= GameUtil.BlockCountY || ret.y < 0) {
			ret.MakeItUnAvailable ();
			return ret;
		}
		// Compares squared distances, so no square root is taken; the sentinel is larger than any
		// on-screen distance.
		float minDis = 999999f;
		Position check = new Position ();
		for (int i = ret.x - 1; i <= ret.x + 1; i++) {
			if (i < 0 || i >= GameUtil.BlockCountX) {
				continue;
			}
			
			for (int j = ret.y - 1; j < ret.y + 1; j++) {
				if (j < 0 || j >= GameUtil.BlockCountY) {
					continue;
				}

				float _x = GetXPosF (i);
				float _y = GetYPosF (i,j);
				float _dis = (((x - _x) * (x - _x))+ ((y - _y) * (y - _y)));
				if (minDis > _dis) {
					minDis = _dis;

					check.Set (i,j);
				}
			}
		}
		return check;
	}
	public Position TranslateTouch(Vector2 position)
	{
		int x, y;
		return TranslateTouch(position, out x, out y);
	}

	/// <summary>
	/// Converts a screen touch, whose origin is at the bottom left, to virtual pixels with y
	/// flipped to grow downward. On the iPhone X path the camera viewport offset is removed and
	/// each axis is scaled separately. Otherwise both axes scale by Height / Screen.height using
	/// integer math. For example, a screen height of 1080, a virtual height of 640 and a touch at
	/// (960, 200) give (568, 521).
	/// </summary>
	public Position TranslateTouch(Vector2 position, out int ox, out int oy)
	{
		if (CastleApplication.Singleton.isIphoneX) {
			Rect _cameraRect = CastleApplication.Singleton.cameraRect;
			float x = position.x - Screen.width * _cameraRect.x;
			x = x * CastleApplication.Singleton.Width / (Screen.width * _cameraRect.width);
			float y = position.y - Screen.height * _cameraRect.y;
			y = y * CastleApplication.Singleton.Height / (Screen.height * _cameraRect.height);
			y = (int)(CastleApplication.Singleton.Height - y);
			ox = (int)x;
			oy = (int)y;
		} else {
			ox = (int)position.x * BaseApplication.BaseSingleton.Height / Screen.height;
			oy = (int)(Screen.height - position.y) * BaseApplication.BaseSingleton.Height / Screen.height;
		}
		return GetBlockByTouch(ox, oy);
	}

	/// <summary>
	/// Coordinates must lie within the array bounds; nothing is checked here.
	/// </summary>
	public CapBlock GetBlock(Position p)
	{
		return m_blocks[p.x, p.y];
	}

	public CapBlock GetBlock(int x, int y)
	{
		return m_blocks[x,y];
	}
	#region IBlockAreaGame implementation

	Transform IBlockAreaGame.GetCapInstance ()
	{
		return capInstance;
	}

	GameObject IBlockAreaGame.GetGameAreaObject ()
	{
		return gameAreaObject;
	}
		
	BlockInGame IBlockAreaGame.GetGameBlock (int x, int y)
	{
		return m_blocks [x,y];
	}

	/// <summary>
	/// Forwards directly to the GameUtil helper.
	/// </summary>
	void IBlockAreaGame.InitMultiBlock (int x, int y)
	{
		GameUtil.InitMultiBlock (x,y);
	}

	#endregion
}
