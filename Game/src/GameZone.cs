/*
 * Builds and removes the sprites that outline the playable cells of the current stage.
 * InitSingleton finds the scene objects, InitRes scales the template sprite, and InitLogic takes
 * the grid from the stage data. ProcessAngles4Dir then walks every cell of the block area plus a
 * one-cell margin and splits each cell into four quadrants. It clones the template for each
 * quadrant that needs a fill, edge line or corner. Each clone is kept in mGridAngles until
 * ReleaseAngles destroys it, which PrepareBackground does after the zone clip texture receives the
 * render-texture image.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class GameZone
{
	/// <summary>
	/// Created lazily on first read. The private setter has an empty body, so assigning through it
	/// is ignored and the first instance stays.
	/// </summary>
	public static GameZone Singleton
	{
		get
		{
			if (singleton == null)
				singleton = new GameZone();
			return singleton;
		}
		private set { }
	}
	private static GameZone singleton = null;
	
	/// <summary>
	/// Picks the edge sprite GetLineSprite clones. For example, TOP is chosen in
	/// ProcessAnglesLineTop, where the filled cells lie below the empty one.
	/// </summary>
	private enum LineSpriteType
	{
		TOP = 0,
		LEFT = 1,
		BOTTOM = 2,
		RIGHT = 3,
	}
	
	/// <summary>
	/// Supplies the block range, cell sizes, scale and cell positions used to lay out every sprite.
	/// It is set by InitSingleton and must be set before ProcessAngles4Dir runs.
	/// </summary>
	private BlockAreaGame BlockArea;
	/// <summary>
	/// Template sprite: every fill, line and corner is an Instantiate clone of it, so its scale and
	/// active state at clone time carry over to each copy.
	/// </summary>
	private UISprite angleImg;
	private StageData PlayingStageData;
	/// <summary>
	/// Cell map indexed [x, y], taken from the stage data in InitLogic. A non-zero entry marks a
	/// filled cell; zero, or a position out of range, counts as empty.
	/// </summary>
	private int[,] mGrids;
	/// <summary>
	/// Holds every sprite created by ProcessAngles4Dir, so ReleaseAngles can destroy them all.
	/// </summary>
	private List<UISprite> mGridAngles = new List<UISprite>();
	private List<UISprite> mGridSprites = new List<UISprite>();
	/// <summary>
	/// Parent of the created sprites, chosen in InitSingleton according to the render path.
	/// </summary>
	private Transform mGridPanel;
	
	private Transform mZoneClipPanel;
	private UIPanel mGridBgPanel;
	private TweenAlpha mZoneClipAnim;
	
	/// <summary>
	/// Must run before InitRes, InitLogic and ProcessAngles4Dir, which all use the objects found
	/// here. The template is hidden right away, so only its clones are ever shown.
	/// </summary>
	public void InitSingleton(BlockAreaGame blockArea)
	{
		BlockArea = blockArea;
		
		Transform gameArea = GameState.Instance.GameArea.transform;
		
		Transform gridPool = gameArea.FindChild("GridPool");

		mGridBgPanel = UI_Extensions.FindChild<UIPanel>(gameArea, "GridBgPanel");
		angleImg = UI_Extensions.FindChild<UISprite>(gridPool, "GameZoneAngle");
		angleImg = UI_Extensions.FindChild<UISprite>(gridPool, "AnglesAndGrid/GameZoneAngle");
		angleImg.gameObject.SetActive(false);

		// This is the render-texture path. The condition parses as (!isIphoneX) == true, so it
		// holds only when RenderTex reports support and the flag is false. On this path the
		// sprites go under ClipRoot/Root; otherwise they go under GameArea/GridPanel.
		if (RenderTex.IsSuppoort() && !CastleApplication.Singleton.isIphoneX == true)
		{
			mGridPanel = Match3Application.Singleton.ClipRoot.transform.FindChild("Root");
		}
		else
		{
			mGridPanel = GameState.Instance.GameArea.transform.FindChild("GridPanel");
		}

		if (CastleApplication.Singleton.isIphoneX == true)
		{
			RenderTex renderTex = UI_Extensions.FindChild<RenderTex>(Match3Application.Singleton.ClipRoot.transform, "Camera");
			renderTex.atlas.replacement.spriteMaterial.shader = Shader.Find("Unlit/Transparent Colored");
		}

		mZoneClipPanel = gameArea.FindChild("GameZoneClipPanel");
		mZoneClipAnim = UI_Extensions.FindChild<TweenAlpha>(mZoneClipPanel, "ZoneClip");
	}
	
	/// <summary>
	/// Sizes the template before any clones are made, since InitSpriteObject copies its scale. On
	/// the non-render-texture path MakePixelPerfect runs first, and the scale assigned after it is
	/// the one clones inherit.
	/// </summary>
	public void InitRes(float xScale, float yScale)
	{
		if (!RenderTex.IsSuppoort() || CastleApplication.Singleton.isIphoneX == true)
		{
			angleImg.MakePixelPerfect();
		}

		angleImg.transform.localScale = new Vector3(xScale, yScale, 1.0f);
	}
	
	/// <summary>
	/// Binds the zone to the stage GameLogic is playing. Call this before ProcessAngles4Dir, whose
	/// neighbour tests read mGrids.
	/// </summary>
	public void InitLogic()
	{
		PlayingStageData = GameLogic.Singleton.PlayingStageData;

		mGridBgPanel.gameObject.SetActive(true);

		mGrids = PlayingStageData.GridData;

		// Gives the background panel two updates. The first Update call leaves the counter at 1;
		// the second brings it to 0 and sets disableUpdate to true.
		updateGridBgPanel = 2;

		mGridBgPanel.disableUpdate = false;

		// Rewinds the zone clip fade and stops it, so it only plays once Hide calls PlayForward.
		mZoneClipAnim.ResetToBeginning();
		mZoneClipAnim.enabled = false;
	}

	/// <summary>
	/// Hides the background panel and plays the zone clip tween from the start InitLogic rewound it
	/// to.
	/// </summary>
	public void Hide()
	{
		mGridBgPanel.gameObject.SetActive(false);
		mZoneClipAnim.PlayForward();
	}
	
	/// <summary>
	/// Needs InitLogic and InitRes first. The loops run x, then y, over the block range widened by
	/// one cell on each side, so empty cells around the area get outlined. Indices such as -1 are
	/// safe to pass, because the HasGrid tests return false for them.
	/// </summary>
	public void ProcessAngles4Dir()
	{
		// The template is active only while cloning, because clones copy its active state. It is
		// hidden again at the end.
		angleImg.gameObject.SetActive(true);
		
		UISprite angle = null;
		for (int i = BlockArea.BlockXStart - 1; i <= BlockArea.BlockXEnd + 1; i++)
		{
			for (int j = BlockArea.BlockYStart - 1; j <= BlockArea.BlockYEnd + 1; j++)
			{
				// m picks the left (0) or right (1) half of the cell, and n picks the top (0) or
				// bottom (1) half, as the offsets in InitSpriteObject show.
				for (int m = 0; m < 2; m++)
				{
					for (int n = 0; n < 2; n++)
					{
						// Filled cells get a fill sprite. Empty cells run the four checks in
						// order, and each check returns a sprite it receives unchanged, so the
						// first check to create one wins. Example: empty (3,4) with (2,4) and
						// (3,3) filled, quadrant (0,0). LineTop and LineLeft skip this quadrant,
						// LineBottom and LineRight need an empty left or top neighbour, so
						// ProcessAnglesInnerLT makes ZoneInnerLT.
						if (HasGrid(i, j))
							angle = ProcessGrid(angle, i, j, m, n);
						else
						{
							angle = ProcessAnglesLine(angle, i, j, m, n);
							angle = ProcessAnglesInner(angle, i, j, m, n);
							angle = ProcessAnglesOuter(angle, i, j, m, n);
							angle = ProcessAnglesOuterBoader(angle, i, j, m, n);
						}
						
						if (angle != null) InitSpriteObject(angle, i, j, m, n);
						
						// Replaces the scale InitSpriteObject copied from the template with the
						// block area's scale.
						if (angle != null) angle.transform.localScale = new Vector3(BlockArea.BlockScaleX, BlockArea.BlockScaleY);
						// Reset so the next quadrant starts the chain with null.
						angle = null;
					}
				}
			}
		}
		
		angleImg.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Places a quadrant sprite a quarter cell away from the cell position, with y negated.
	/// Example: GetXPosF(i)=100 and CurBlockWidth=80 give x=80 for m=0 and x=120 for m=1.
	/// GetYPosF(i,j)=200 and CurBlockHeight=80 give y=-180 for n=0 and y=-220 for n=1.
	/// </summary>
	private void InitSpriteObject(UISprite newObj, int i, int j, int m, int n)
	{
		newObj.transform.parent = mGridPanel.transform;
		newObj.transform.localScale = angleImg.transform.localScale;
		
		float centerX = BlockArea.GetXPosF(i) - BlockArea.CurBlockWidth / 4f + BlockArea.CurBlockWidth / 2f * m;
		float centerY = -BlockArea.GetYPosF(i, j) + BlockArea.CurBlockHeight / 4f - BlockArea.CurBlockHeight / 2f * n;
		
		newObj.transform.localPosition = new Vector3(centerX, centerY);
		
		// The name records the cell and quadrant, e.g. ZoneGrid(3,4,0,1).
		newObj.name = string.Format("ZoneGrid({0},{1},{2},{3})", i, j, m, n);

		if (newObj != null)
			mGridAngles.Add(newObj);
	}
	
	/// <summary>
	/// Gives every quadrant of a filled cell the same fill sprite, unless a sprite was already
	/// passed in.
	/// </summary>
	private UISprite ProcessGrid(UISprite obj, int i, int j, int m, int n)
	{
		if (obj == null)
		{
			obj = UnityEngine.Object.Instantiate(angleImg);
			obj.spriteName = "ZoneFill0";
		}
		return obj;
	}
	
	private UISprite ProcessAnglesOuterGridLT(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (m != 0 || n != 0)
			return null;
		
		if (!HasGridT(i, j) && !HasGridL(i, j) && !HasGridLT(i, j))
		{
			obj = UnityEngine.Object.Instantiate(angleImg);
			obj.spriteName = "ZoneOuterLTRB";
		}
		
		return obj;
	}
	
	private UISprite ProcessAnglesOuterGridLB(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (m != 0 || n != 1)
			return null;
		
		if (!HasGridB(i, j) && !HasGridL(i, j) && !HasGridLB(i, j))
		{
			obj = UnityEngine.Object.Instantiate(angleImg);
			obj.spriteName = "ZoneOuterLBRT";
		}
		
		return obj;
	}
	
	private UISprite ProcessAnglesOuterGridRT(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (m != 1 || n != 0)
			return null;
		
		if (!HasGridT(i, j) && !HasGridR(i, j) && !HasGridRT(i, j))
		{
			obj = UnityEngine.Object.Instantiate(angleImg);
			obj.spriteName = "ZoneOuterRTLB";
		}
		
		return obj;
	}
	
	private UISprite ProcessAnglesOuterGridRB(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (m != 1 || n != 1)
			return null;
		
		if (!HasGridB(i, j) && !HasGridR(i, j) && !HasGridRB(i, j))
		{
			obj = UnityEngine.Object.Instantiate(angleImg);
			obj.spriteName = "ZoneOuterRBLT";
		}
		
		return obj;
	}
	
	/// <summary>
	/// Concave corners: the empty cell has filled neighbours on two adjacent sides. Each check puts
	/// the corner sprite in the quadrant between those sides. In two other quadrants it may add a
	/// line, where a diagonal neighbour is filled but the side neighbour next to it is empty.
	/// </summary>
	private UISprite ProcessAnglesInner(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		obj = ProcessAnglesInnerLT(obj, i, j, m, n);
		obj = ProcessAnglesInnerLB(obj, i, j, m, n);
		obj = ProcessAnglesInnerRT(obj, i, j, m, n);
		obj = ProcessAnglesInnerRB(obj, i, j, m, n);
		
		return obj;
	}
	
	/// <summary>
	/// Example with L and T filled. Quadrant (1,0) gets a BOTTOM line only if RT is filled and R is
	/// empty. Quadrant (0,1) gets a RIGHT line only if LB is filled and B is empty. Quadrant (1,1)
	/// gets nothing from this check.
	/// </summary>
	private UISprite ProcessAnglesInnerLT(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (HasGridL(i, j) && HasGridT(i, j))
		{
			if (m == 0 && n == 0)
			{
				obj = UnityEngine.Object.Instantiate(angleImg);
				obj.spriteName = "ZoneInnerLT";
			}
			else if (m == 1 && n == 0 && HasGridRT(i, j) && !HasGridR(i, j))
			{
				obj = GetLineSprite(LineSpriteType.BOTTOM);
			}
			else if (m == 0 && n == 1 && HasGridLB(i, j) && !HasGridB(i, j))
			{
				obj = GetLineSprite(LineSpriteType.RIGHT);
			}
		}
		
		return obj;
	}
	
	private UISprite ProcessAnglesInnerLB(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (HasGridL(i, j) && HasGridB(i, j))
		{
			if (m == 0 && n == 1)
			{
				obj = UnityEngine.Object.Instantiate(angleImg);
				obj.spriteName = "ZoneInnerLB";
			}
			else if (m == 1 && n == 1 && HasGridRB(i, j) && !HasGridR(i, j))
			{
				obj = GetLineSprite(LineSpriteType.TOP);
			}
			else if (m == 0 && n == 0 && HasGridLT(i, j) && !HasGridT(i, j))
			{
				obj = GetLineSprite(LineSpriteType.RIGHT);
			}
		}
		
		return obj;
	}
	
	private UISprite ProcessAnglesInnerRT(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (HasGridR(i, j) && HasGridT(i, j))
		{
			if (m == 1 && n == 0)
			{
				obj = UnityEngine.Object.Instantiate(angleImg);
				obj.spriteName = "ZoneInnerRT";
			}
			else if (m == 0 && n == 0 && HasGridLT(i, j) && !HasGridL(i, j))
			{
				obj = GetLineSprite(LineSpriteType.BOTTOM);
			}
			else if (m == 1 && n == 1 && HasGridRB(i, j) && !HasGridB(i, j))
			{
				obj = GetLineSprite(LineSpriteType.LEFT);
			}
		}
		
		return obj;
	}
	
	private UISprite ProcessAnglesInnerRB(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (HasGridR(i, j) && HasGridB(i, j))
		{
			if (m == 1 && n == 1)
			{
				obj = UnityEngine.Object.Instantiate(angleImg);
				obj.spriteName = "ZoneInnerRB";
			}
			else if (m == 0 && n == 1 && HasGridLB(i, j) && !HasGridL(i, j))
			{
				obj = GetLineSprite(LineSpriteType.TOP);
			}
			else if (m == 1 && n == 0 && HasGridRT(i, j) && !HasGridT(i, j))
			{
				obj = GetLineSprite(LineSpriteType.LEFT);
			}
		}
		
		return obj;
	}
	
	/// <summary>
	/// Each check here looks at one filled side neighbour whose diagonal on one end and
	/// perpendicular neighbour on that end are both empty. The check works on a single row or
	/// column of quadrants. It puts the corner sprite in one quadrant and may put a line in the
	/// other.
	/// </summary>
	private UISprite ProcessAnglesOuterBoader(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		obj = ProcessAnglesOuterBoaderLTR(obj, i, j, m, n);
		obj = ProcessAnglesOuterBoaderLTB(obj, i, j, m, n);

		obj = ProcessAnglesOuterBoaderLBR(obj, i, j, m, n);
		obj = ProcessAnglesOuterBoaderLBT(obj, i, j, m, n);
		
		obj = ProcessAnglesOuterBoaderRTL(obj, i, j, m, n);
		obj = ProcessAnglesOuterBoaderRTB(obj, i, j, m, n);
		
		obj = ProcessAnglesOuterBoaderRBT(obj, i, j, m, n);
		obj = ProcessAnglesOuterBoaderRBL(obj, i, j, m, n);
		
		return obj;
	}
	
	/// <summary>
	/// Left quadrants only. When L is filled and B and LB are empty, the lower-left quadrant gets
	/// ZoneOuterRBT. The upper-left quadrant gets a RIGHT line only if T is empty and LT is filled.
	/// </summary>
	private UISprite ProcessAnglesOuterBoaderRBT(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (m != 0)
			return null;
		
		if (HasGridL(i, j) && !HasGridB(i, j) && !HasGridLB(i, j))
		{
			if (n == 1)
			{
				obj = UnityEngine.Object.Instantiate(angleImg);
				obj.spriteName = "ZoneOuterRBT";
			}
			else if (!HasGridT(i, j) && HasGridLT(i, j))
			{
				obj = GetLineSprite(LineSpriteType.RIGHT);
			}
		}
		return obj;
	}
	
	/// <summary>
	/// Top quadrants only. When T is filled and R and RT are empty, the corner goes upper-right. A
	/// BOTTOM line goes upper-left when L is empty and LT is filled.
	/// </summary>
	private UISprite ProcessAnglesOuterBoaderRBL(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (n != 0)
			return null;
		
		if (!HasGridR(i, j) && HasGridT(i, j) && !HasGridRT(i, j))
		{
			if (m == 1)
			{
				obj = UnityEngine.Object.Instantiate(angleImg);
				obj.spriteName = "ZoneOuterRBL";
			}
			else if (!HasGridL(i, j) && HasGridLT(i, j))
			{
				obj = GetLineSprite(LineSpriteType.BOTTOM);
			}
		}
		return obj;
	}
	
	/// <summary>
	/// Bottom quadrants only. When B is filled and R and RB are empty, the corner goes lower-right.
	/// A TOP line goes lower-left when L is empty and LB is filled.
	/// </summary>
	private UISprite ProcessAnglesOuterBoaderRTL(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (n != 1)
			return null;
		
		if (!HasGridR(i, j) && HasGridB(i, j) && !HasGridRB(i, j))
		{
			if (m == 1)
			{
				obj = UnityEngine.Object.Instantiate(angleImg);
				obj.spriteName = "ZoneOuterRTL";
			}
			else if (!HasGridL(i, j) && HasGridLB(i, j))
			{
				obj = GetLineSprite(LineSpriteType.TOP);
			}
		}
		return obj;
	}
	
	/// <summary>
	/// Left quadrants only. When L is filled and T and LT are empty, the corner goes upper-left. A
	/// RIGHT line goes lower-left when B is empty and LB is filled.
	/// </summary>
	private UISprite ProcessAnglesOuterBoaderRTB(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (m != 0)
			return null;
		
		if (HasGridL(i, j) && !HasGridT(i, j) && !HasGridLT(i, j))
		{
			if (n == 0)
			{
				obj = UnityEngine.Object.Instantiate(angleImg);
				obj.spriteName = "ZoneOuterRTB";
			}
			else if (!HasGridB(i, j) && HasGridLB(i, j))
			{
				obj = GetLineSprite(LineSpriteType.RIGHT);
			}
		}
		return obj;
	}
	
	/// <summary>
	/// Bottom quadrants only. When B is filled and L and LB are empty, the corner goes lower-left.
	/// A TOP line goes lower-right when R is empty and RB is filled.
	/// </summary>
	private UISprite ProcessAnglesOuterBoaderLTR(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (n != 1)
			return null;
		
		if (!HasGridL(i, j) && HasGridB(i, j) && !HasGridLB(i, j))
		{
			if (m == 0)
			{
				obj = UnityEngine.Object.Instantiate(angleImg);
				obj.spriteName = "ZoneOuterLTR";
			}
			else if (!HasGridR(i, j) && HasGridRB(i, j))
			{
				obj = GetLineSprite(LineSpriteType.TOP);
			}
		}
		
		return obj;
	}
	
	/// <summary>
	/// Right quadrants only. When R is filled and T and RT are empty, the corner goes upper-right.
	/// A LEFT line goes lower-right when B is empty and RB is filled.
	/// </summary>
	private UISprite ProcessAnglesOuterBoaderLTB(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (m != 1)
			return null;
		
		if (HasGridR(i, j) && !HasGridT(i, j) && !HasGridRT(i, j))
		{
			if (n == 0)
			{
				obj = UnityEngine.Object.Instantiate(angleImg);
				obj.spriteName = "ZoneOuterLTB";
			}
			else if (!HasGridB(i, j) && HasGridRB(i, j))
			{
				obj = GetLineSprite(LineSpriteType.LEFT);
			}
		}
		
		return obj;
	}
	
	/// <summary>
	/// Top quadrants only. When T is filled and L and LT are empty, the corner goes upper-left. A
	/// BOTTOM line goes upper-right when R is empty and RT is filled.
	/// </summary>
	private UISprite ProcessAnglesOuterBoaderLBR(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (n != 0)
			return null;
		
		if (!HasGridL(i, j) && HasGridT(i, j) && !HasGridLT(i, j))
		{
			if (m == 0)
			{
				obj = UnityEngine.Object.Instantiate(angleImg);
				obj.spriteName = "ZoneOuterLBR";
			}
			else if (!HasGridR(i, j) && HasGridRT(i, j))
			{
				obj = GetLineSprite(LineSpriteType.BOTTOM);
			}
		}
		
		return obj;
	}
	
	/// <summary>
	/// Right quadrants only. When R is filled and B and RB are empty, the corner goes lower-right.
	/// A LEFT line goes upper-right when T is empty and RT is filled.
	/// </summary>
	private UISprite ProcessAnglesOuterBoaderLBT(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (m != 1)
			return null;
		
		if (HasGridR(i, j) && !HasGridB(i, j) && !HasGridRB(i, j))
		{
			if (n == 1)
			{
				obj = UnityEngine.Object.Instantiate(angleImg);
				obj.spriteName = "ZoneOuterLBT";
			}
			else if (!HasGridT(i, j) && HasGridRT(i, j))
			{
				obj = GetLineSprite(LineSpriteType.LEFT);
			}
		}
		
		return obj;
	}
	
	/// <summary>
	/// Convex corners: only a diagonal neighbour is filled, and both side neighbours next to it are
	/// empty. The corner goes in the quadrant facing that diagonal. For example, RB filled with R
	/// and B empty gives ZoneOuterLT in quadrant (1,1).
	/// </summary>
	private UISprite ProcessAnglesOuter(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		obj = ProcessAnglesOuterLT(obj, i, j, m, n);
		obj = ProcessAnglesOuterLB(obj, i, j, m, n);
		obj = ProcessAnglesOuterRT(obj, i, j, m, n);
		obj = ProcessAnglesOuterRB(obj, i, j, m, n);
		
		return obj;
	}
	
	private UISprite ProcessAnglesOuterLT(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (m != 1 || n != 1)
			return null;
		
		if (!HasGridB(i, j) && !HasGridR(i, j) && HasGridRB(i, j))
		{
			obj = UnityEngine.Object.Instantiate(angleImg);
			obj.spriteName = "ZoneOuterLT";
		}
		
		return obj;
	}
	
	private UISprite ProcessAnglesOuterLB(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (m != 1 || n != 0)
			return null;
		
		if (!HasGridT(i, j) && !HasGridR(i, j) && HasGridRT(i, j))
		{
			obj = UnityEngine.Object.Instantiate(angleImg);
			obj.spriteName = "ZoneOuterLB";
		}
		
		return obj;
	}
	
	private UISprite ProcessAnglesOuterRT(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (m != 0 || n != 1)
			return null;
		
		if (!HasGridL(i, j) && !HasGridB(i, j) && HasGridLB(i, j))
		{
			obj = UnityEngine.Object.Instantiate(angleImg);
			obj.spriteName = "ZoneOuterRT";
		}
		
		return obj;
	}
	
	private UISprite ProcessAnglesOuterRB(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		if (m != 0 || n != 0)
			return null;
		
		if (!HasGridL(i, j) && !HasGridT(i, j) && HasGridLT(i, j))
		{
			obj = UnityEngine.Object.Instantiate(angleImg);
			obj.spriteName = "ZoneOuterRB";
		}
		
		return obj;
	}
	
	/// <summary>
	/// Straight edges: one side neighbour and both diagonals next to it are filled, while the two
	/// perpendicular neighbours are empty. Only the half of the cell facing that side gets a line,
	/// in both of its quadrants.
	/// </summary>
	private UISprite ProcessAnglesLine(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		obj = ProcessAnglesLineTop(obj, i, j, m, n);
		obj = ProcessAnglesLineBottom(obj, i, j, m, n);
		obj = ProcessAnglesLineLeft(obj, i, j, m, n);
		obj = ProcessAnglesLineRight(obj, i, j, m, n);
		
		return obj;
	}
	
	private UISprite ProcessAnglesLineTop(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (n == 0)
			return null;
		
		if (!HasGridL(i, j) && !HasGridR(i, j) && HasGridB(i, j) && HasGridLB(i, j) && HasGridRB(i, j))
		{
			obj = GetLineSprite(LineSpriteType.TOP);
		}
		return obj;
	}
	
	private UISprite ProcessAnglesLineBottom(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (n == 1)
			return null;
		
		if (!HasGridL(i, j) && !HasGridR(i, j) && HasGridT(i, j) && HasGridLT(i, j) && HasGridRT(i, j))
		{
			obj = GetLineSprite(LineSpriteType.BOTTOM);
		}
		return obj;
	}
	
	private UISprite ProcessAnglesLineLeft(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (m == 0)
			return null;
		
		if (HasGridR(i, j) && !HasGridT(i, j) && !HasGridB(i, j) && HasGridRT(i, j) && HasGridRB(i, j))
		{
			obj = GetLineSprite(LineSpriteType.LEFT);
		}
		
		return obj;
	}
	
	private UISprite ProcessAnglesLineRight(UISprite obj, int i, int j, int m, int n)
	{
		if (obj != null)
			return obj;
		
		if (m == 1)
			return null;
		
		if (HasGridL(i, j) && !HasGridT(i, j) && !HasGridB(i, j) && HasGridLT(i, j) && HasGridLB(i, j))
		{
			obj = GetLineSprite(LineSpriteType.RIGHT);
		}
		
		return obj;
	}
	
	/// <summary>
	/// Coordinates out of range, including the margin cells the loop visits, count as empty instead
	/// of indexing mGrids.
	/// </summary>
	private bool HasGrid(int i, int j)
	{
		if (IsOutBoader(i, j))
			return false;
		return (mGrids[i, j] != 0);
	}
	
	/// <summary>
	/// In the neighbour tests, L and R shift x, and T and B shift y, with T being y-1. The edge
	/// guards and IsOutBoader keep every lookup inside BlockCountX by BlockCountY; for example, at
	/// i=0 HasGridL returns false.
	/// </summary>
	private bool HasGridL(int i, int j)
	{
		if (i <= 0)
			return false;
		if (IsOutBoader(i - 1, j))
			return false;
		return (mGrids[i - 1, j] != 0);
	}
	
	private bool HasGridR(int i, int j)
	{
		if (i >= GameUtil.BlockCountX - 1)
			return false;
		if (IsOutBoader(i + 1, j))
			return false;
		return (mGrids[i + 1, j] != 0);
	}
	
	private bool HasGridT(int i, int j)
	{
		if (j <= 0)
			return false;
		if (IsOutBoader(i, j - 1))
			return false;
		return (mGrids[i, j - 1] != 0);
	}
	
	private bool HasGridB(int i, int j)
	{
		if (j >= GameUtil.BlockCountY - 1)
			return false;
		if (IsOutBoader(i, j + 1))
			return false;
		return (mGrids[i, j + 1] != 0);
	}
	
	private bool HasGridLT(int i, int j)
	{
		if (i <= 0 || j <= 0)
			return false;
		if (IsOutBoader(i - 1, j - 1))
			return false;
		return (mGrids[i - 1, j - 1] != 0);
	}
	
	private bool HasGridLB(int i, int j)
	{
		if (i <= 0 || j >= GameUtil.BlockCountY - 1)
			return false;
		if (IsOutBoader(i - 1, j + 1))
			return false;
		return (mGrids[i - 1, j + 1] != 0);
	}
	
	private bool HasGridRT(int i, int j)
	{
		if (i >= GameUtil.BlockCountX - 1 || j <= 0)
			return false;
		if (IsOutBoader(i + 1, j - 1))
			return false;
		return (mGrids[i + 1, j - 1] != 0);
	}
	
	private bool HasGridRB(int i, int j)
	{
		if (i >= GameUtil.BlockCountX - 1 || j >= GameUtil.BlockCountY - 1)
			return false;
		if (IsOutBoader(i + 1, j + 1))
			return false;
		return (mGrids[i + 1, j + 1] != 0);
	}
	
	private bool IsOutBoader(int i, int j)
	{
		if (i < 0 || i >= GameUtil.BlockCountX || j < 0 || j >= GameUtil.BlockCountY)
			return true;
		return false;
	}
	
	/// <summary>
	/// Clones the template and sets one of four edge sprite names. A value outside the four cases
	/// would keep the template's sprite name.
	/// </summary>
	private UISprite GetLineSprite(LineSpriteType type)
	{
		UISprite line = UnityEngine.Object.Instantiate(angleImg);
		switch (type)
		{
		case LineSpriteType.TOP:
			line.spriteName = "ZoneLineTop";
			break;
		case LineSpriteType.LEFT:
			line.spriteName = "ZoneLineLeft";
			break;
		case LineSpriteType.BOTTOM:
			line.spriteName = "ZoneLineBottom";
			break;
		case LineSpriteType.RIGHT:
			line.spriteName = "ZoneLineRight";
			break;
		}
		return line;
	}

	/// <summary>
	/// Destroys the created sprite objects and empties both lists, so a later ProcessAngles4Dir
	/// starts with an empty mGridAngles. Unity delays Destroy until the end of the current frame.
	/// </summary>
	public void ReleaseAngles()
	{
		for (int i = 0; i < mGridAngles.Count; i++)
		{
			UnityEngine.Object.Destroy(mGridAngles[i].gameObject);
		}
		mGridAngles.Clear();

		for (int i = 0; i < mGridSprites.Count; i++)
		{
			UnityEngine.Object.Destroy(mGridSprites[i].gameObject);
		}
		mGridSprites.Clear();
	}

	/// <summary>
	/// Does nothing off the render-texture path, using the same test as InitSingleton. Otherwise
	/// the callback passed to Clip sets the ZoneClip texture to rt.Screen. It moves the texture to
	/// half the app width and minus half its height and makes it pixel-perfect. It then destroys
	/// the sprites ProcessAngles4Dir made.
	/// </summary>
	public void PrepareBackground()
	{
		if (!RenderTex.IsSuppoort() || CastleApplication.Singleton.isIphoneX == true)
		{
			return;
		}

		RenderTex rt = UI_Extensions.FindChild<RenderTex>(Match3Application.Singleton.ClipRoot.transform, "Camera");
		rt.Clip(() =>
		        {
			UITexture bg = UI_Extensions.FindChild<UITexture>(mZoneClipPanel.transform, "ZoneClip");
			bg.mainTexture = rt.Screen;
			bg.LocalPositionX((BaseApplication.BaseSingleton.Width / 2));
			bg.LocalPositionY(-(BaseApplication.BaseSingleton.Height / 2));
			bg.MakePixelPerfect();

			ReleaseAngles();
		});
	}

	/// <summary>
	/// Number of updates the background panel has left. InitLogic sets it to 2, and 0 means the
	/// countdown is over or never started.
	/// </summary>
	private int updateGridBgPanel = 0;

	/// <summary>
	/// GameZone is not a MonoBehaviour, so Unity never calls this itself; it only takes effect when
	/// some caller runs it. While the counter is positive it keeps the panel updating, and the call
	/// that brings the counter to 0 freezes the panel.
	/// </summary>
	public void Update()
	{
		if (updateGridBgPanel > 0)
		{
			mGridBgPanel.disableUpdate = false;
			updateGridBgPanel--;
			if (updateGridBgPanel <= 0)
			{
				mGridBgPanel.disableUpdate = true;
			}
		}
	}
}
