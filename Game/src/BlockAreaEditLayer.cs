/*
	BlockAreaEditLayer.cs is a portal/transporter editor class that takes a BlockAreaGame (or inherited class) as a constructor argument. This is mainly used in the game code to edit the game's stuff.
*/

using System;
using System.Collections.Generic;
using UnityEngine;


public class BlockAreaEditLayer
{
	/// <summary>
	/// The game whose PlayingStageData every edit in this class reads and changes, and whose
	/// GetXPos/GetYPos and block sizes place each label and sprite created here.
	/// </summary>
	private BlockAreaGame m_blockArea;
	private Transform editLayer;
	/// <summary>
	/// Template objects that are cloned and never shown themselves: baseLabel for per-cell text
	/// markers, baseSprite for fish rectangles.
	/// </summary>
	private GameObject baseLabel;
	private GameObject baseSprite;

	/// <summary>
	/// One marker label per grid cell; null means the cell shows no static marker.
	/// </summary>
	private UILabel[,] m_staticState;

	// 2.0 transporter stuff
	private UILabel[,] m_transporterState;
	private UILabel m_transporterStartLabel;
	/// <summary>
	/// UnAvailablePos means no transporter loop is being drawn.
	/// </summary>
	private Position m_transporterStartPoint;	// the first position in the transporter
	/// <summary>
	/// The last cell tapped in the current portal or transporter draft; shared by SetPortal and
	/// SetTransporter.
	/// </summary>
	private Position m_portalEditingPoint;
	/// <summary>
	/// For each cell in the transporter draft, holds the ToInt of the next cell in the loop; a
	/// nonzero entry means the cell already has an outgoing link.
	/// </summary>
	private int[,] m_transporterEdit;

	/// <summary>
	/// Clones created by ShowFish; each call destroys them all and rebuilds the list.
	/// </summary>
	private List<GameObject> m_fishObjects = new List<GameObject>();
	private BearData m_editingFish;
	private UISprite m_editingFishImage;
	/// <summary>
	/// The first corner tapped for the draft fish; later taps span a rectangle from this corner.
	/// </summary>
	private Position m_editingFishStartPos;

	public BlockAreaEditLayer(BlockAreaGame blockArea)
	{
		m_blockArea = blockArea;
		// FindChild looks only at direct children, so EditLayer, BaseLabel and BaseSprite must sit
		// exactly at these levels.
		editLayer = blockArea.gameAreaObject.transform.FindChild("EditLayer");
		baseLabel = editLayer.FindChild("BaseLabel").gameObject;
		baseSprite = editLayer.FindChild("BaseSprite").gameObject;
		m_staticState = new UILabel[GameUtil.BlockCountX, GameUtil.BlockCountY];
		m_transporterState = new UILabel[GameUtil.BlockCountX, GameUtil.BlockCountY];

		// Puts both drafts into their empty state, so the first tap starts a new portal or fish.
		ResetPortalEdit();
		ClearEditFish();
	}

	public void Clear()
	{
		// Removes static markers and the portal or transporter draft, but leaves any fish draft
		// and fish clones in place.
		HideStaticState();
		SetVisible(false);
		ResetPortalEdit();
	}

	public void OnTapEditor(Position p)
	{
		// Only the two fish states are handled here; taps in any other edit state do nothing.
		if (UIStageEditor.EditState == GameEditState.EditBear) {
			EditFish (p.x, p.y);
		}

		if (UIStageEditor.EditState == GameEditState.DeleteBear) {
			DeleteFish (p.x, p.y);
		}
	}


	public void SetVisible(bool visible)
	{
		editLayer.gameObject.SetActive(visible);
	}
	
	public void RefreshStaticState()
	{
		// Bounds are inclusive, and only cells inside the current block range are synced to
		// SpecialStaticBlocksMap; markers outside it stay as they are.
		for (int i=m_blockArea.BlockXStart; i<=m_blockArea.BlockXEnd; i++) {
			for (int j=m_blockArea.BlockYStart; j<=m_blockArea.BlockYEnd; j++) {
				SetStatic (i, j, m_blockArea.PlayingStageData.SpecialStaticBlocksMap[i, j]);
			}
		}
	}
	
	public void HideStaticState()
	{
		for (int i=m_blockArea.BlockXStart; i<=m_blockArea.BlockXEnd; i++) {
			for (int j=m_blockArea.BlockYStart; j<=m_blockArea.BlockYEnd; j++) {
				SetStatic (i, j, false);
			}
		}
	}

	/* helper for all block-based edit layer things */
	private UILabel CreateLabel(int i, int j)
	{
		// Each clone shares the template's parent, so it moves and shows with the edit layer.
		GameObject labelObject = UnityEngine.Object.Instantiate(baseLabel);
		labelObject.transform.parent = baseLabel.transform.parent;
		labelObject.transform.localScale = 
		(Vector3.one);
		labelObject.transform.localPosition = Vector3.zero;
		labelObject.SetActive (true);
		// The y position is negated, the same convention RefreshFishImage uses for fish sprites.
		labelObject.transform.localPosition = new Vector3(m_blockArea.GetXPos(i), -m_blockArea.GetYPos(j));
		
		return labelObject.GetComponent<UILabel>();
	}

	/* For static */
	public void SetStatic(int i, int j, bool isStatic)
	{
		// A label is created only when missing and destroyed only when present, so repeating a
		// call with the same value changes nothing.
		if (isStatic && m_staticState[i, j] == null) {
			
			m_staticState[i, j] = CreateLabel(i, j);
			m_staticState[i, j].name = string.Format ("StaticFlag({0},{1})", i, j);
			m_staticState[i, j].text = "静";
		}
		if (!isStatic && m_staticState[i, j] != null) {
			UnityEngine.Object.Destroy (m_staticState[i, j].gameObject);
			m_staticState[i, j] = null;
		}
	}

	public void ResetPortalEdit()
	{
		m_portalEditingPoint = Position.UnAvailablePos;
		m_transporterStartPoint = Position.UnAvailablePos;
		// A fresh array clears every link recorded for the transporter draft.
		m_transporterEdit = new int[GameUtil.BlockCountX, GameUtil.BlockCountY];
		
		if (m_transporterStartLabel != null) {
			UnityEngine.Object.Destroy (m_transporterStartLabel.gameObject);
			m_transporterStartLabel = null;
		}
		// This sweeps the whole grid, so markers from finished portals are removed as well, not
		// only the draft's.
		for (int i=0; i<GameUtil.BlockCountX; i++) {
			for (int j=0; j<GameUtil.BlockCountY; j++) {
				if (m_transporterState[i, j] != null) {
					UnityEngine.Object.Destroy (m_transporterState[i, j].gameObject);
					m_transporterState[i, j] = null;
				}
			}
		}
	}
	
	/*
		1.0 portal flags
	*/
	public bool SetPortal(int i, int j, PortalFlag flag)
	{
		Position p = new Position (i, j);
		// A second tap on the cell just chosen is ignored and the draft stays open.
		if (p == m_portalEditingPoint) {
			return false;
		}
		
		if (m_transporterState [i, j] == null) {
			m_transporterState [i, j] = CreateLabel (i, j);
			m_transporterState [i, j].name = string.Format ("Portal({0},{1})", i, j);
		}

		// First tap of a pair: marks the cell, stores it as the start and commits nothing. The
		// second tap, on another cell, builds the portal from the first cell to the second.
		if (!m_portalEditingPoint.IsAvailable ()) {
			m_transporterState [i, j].text = "↓";
			m_portalEditingPoint = p;
			return false;
		}

		StageData stageData = m_blockArea.PlayingStageData;
		
		Portal portal = new Portal ();
		portal.flag = (int)flag;
		portal.from = m_portalEditingPoint;
		portal.to = p;
		// A cell can be the start of one portal and the end of one portal at most; a pair whose
		// start or end is already taken is refused before either map changes, and the edit restarts.
		if (stageData.PortalToMap.ContainsKey (portal.to.ToInt ()) || stageData.PortalFromMap.ContainsKey (portal.from.ToInt ())) {
			ResetPortalEdit();
			return false;
		}
		stageData.PortalToMap.Add (portal.to.ToInt (), portal);
		stageData.PortalFromMap.Add (portal.from.ToInt (), portal);
		
		// Both ends get the Portal flag plus a direction flag; _DelPortal removes exactly these
		// four.
		stageData.AddFlag (portal.from.x, portal.from.y, GridFlag.Portal);
		stageData.AddFlag (portal.from.x, portal.from.y, GridFlag.PortalStart);

		stageData.AddFlag (portal.to.x, portal.to.y, GridFlag.Portal);
		stageData.AddFlag (portal.to.x, portal.to.y, GridFlag.PortalEnd);
		
		// Success is the only path that returns true, and the reset also clears the draft's
		// markers.
		ResetPortalEdit();
		return true;
	}

	/*
		2.0 portal flags 
	*/
	public bool SetTransporter(int i, int j)
	{
		Position currentPoint = new Position (i, j);
		if (currentPoint == m_portalEditingPoint) {
			return false;
		}
		
		StageData stageData = m_blockArea.PlayingStageData;
		// A cell already used by a committed transporter cannot join another loop.
		if (stageData.TransporterFromMap.ContainsKey (currentPoint.ToInt ()) || stageData.TransporterToMap.ContainsKey (currentPoint.ToInt ())) {
			return false;
		}
		
		// If the label on this point hasn't been created, then create one
		if (m_transporterState [i, j] == null) {
			m_transporterState [i, j] = CreateLabel (i, j);
			m_transporterState [i, j].depth = 1;
			m_transporterState[i, j].name = string.Format ("Transporter({0},{1})", i, j);
		}

		// First tap: the cell becomes the loop start with a black "S" label. The code after the
		// if/else then makes it the editing point, so the next tap links from it.
		if (!m_transporterStartPoint.IsAvailable ()) {
			
			m_transporterStartPoint.Set (i, j);
			m_transporterStartLabel = CreateLabel (i, j);
			m_transporterStartLabel.color = Color.black;
			m_transporterStartLabel.text = "S";
		}
		// The editing point is circled!
		else if (currentPoint == m_transporterStartPoint) {
			
			// Closes the loop. Example: taps A, B, C, then A give edit[A]=B, edit[B]=C and
			// edit[C]=A. The walk below then adds A→B, B→C and C→A to both maps.
			m_transporterEdit [m_portalEditingPoint.x, m_portalEditingPoint.y] = currentPoint.ToInt ();
			
			bool isLoop = true;
			Position tmpPos = new Position (m_transporterStartPoint.x, m_transporterStartPoint.y);
			while (isLoop) {
				
				Position toPos = new Position ();
				toPos.FromInt (m_transporterEdit [tmpPos.x, tmpPos.y]);
				
				// The stop flag is set before the link is added, so the closing link back to the
				// start is still stored.
				if (toPos == m_transporterStartPoint) {
					isLoop = false;
				}
				
				Portal portal = new Portal ();
				portal.from = tmpPos;
				portal.to = toPos;
				portal.flag = (int)PortalFlag.Transporter;
				stageData.TransporterToMap.Add (portal.to.ToInt (), portal);
				stageData.TransporterFromMap.Add (portal.from.ToInt (), portal);
				
				tmpPos = new Position (toPos.x, toPos.y);
			}
			
			ResetPortalEdit ();
			return true;
		} else {
			
			// A cell that already has an outgoing link was visited earlier in this draft. Going
			// back to it is refused, and only the start may be revisited, which closes the loop.
			if (m_transporterEdit [currentPoint.x, currentPoint.y] != 0) {
				
				return false;
			}
			
			// Links the previous point to this one. The previous cell gets an arrow or
			// coordinates, and the new end shows "E" until a later tap overwrites it.
			m_transporterEdit [m_portalEditingPoint.x, m_portalEditingPoint.y] = currentPoint.ToInt ();
			
			UILabel fromLabel = m_transporterState [m_portalEditingPoint.x, m_portalEditingPoint.y];
			UILabel toLabel = m_transporterState [currentPoint.x, currentPoint.y];
			
			fromLabel.text = GetTransporterString (m_portalEditingPoint, currentPoint);
			toLabel.text = "E";
		}

		// Finally, update the most recent point
		m_portalEditingPoint.Set (i, j);
		// Returns false while the loop is still open; true comes only from the closing branch.
		return false;
	}

	/* helper for transporter creation */
	private string GetTransporterString(Position from, Position to)
	{
		// Use arrow within a portal
		if (from.x == to.x && from.y == to.y + 1) {
			// The arrows assume smaller y is higher on screen. Example: from (2,5) to (2,4)
			// returns "↑". Cells that are not orthogonally adjacent get the target's coordinates
			// instead.
			return "↑";
		}
		if (from.x == to.x && from.y == to.y - 1) {
			return "↓";
		}
		if (from.x == to.x + 1 && from.y == to.y) {
			return "←";
		}
		if (from.x == to.x - 1 && from.y == to.y) {
			return "→";
		}
		
		// In the case of drawing a curve, just mark it with number
		return string.Format ("({0},{1})", to.x, to.y);
	}

	/*
		deletes a portal
	*/
	public bool DelPortal(int i, int j)
	{
		Position pos = new Position (i, j);
		StageData stageData = m_blockArea.PlayingStageData;
		// A transporter cell is checked first. From here the loop is followed by each link's
		// target, removing links from both maps until it returns to this cell. Transporters set no
		// grid flags, so there are none to clear.
		if (stageData.TransporterFromMap.ContainsKey (pos.ToInt ()))
		{
			// Check whether the block is in a transporter or not
			
			bool isLoop = true;
			Position tmpPos = pos;
			while (isLoop) {
				
				Portal portal = stageData.TransporterFromMap[tmpPos.ToInt()];
				
				stageData.TransporterFromMap.Remove (portal.from.ToInt ());
				stageData.TransporterToMap.Remove (portal.to.ToInt ());
				tmpPos = portal.to;
				
				if (tmpPos == pos) {
					
					isLoop = false;
				}
			}
			
			return true;
		}

		// A 1.0 portal can be found from either end; both routes delete the whole pair.
		if (stageData.PortalFromMap.ContainsKey (pos.ToInt ())) {
			
			Portal portal = stageData.PortalFromMap [pos.ToInt ()];
			
			_DelPortal (portal);
			return true;
		}

		if (stageData.PortalToMap.ContainsKey (pos.ToInt ())) {
			
			Portal portal = stageData.PortalToMap [pos.ToInt ()];
			
			_DelPortal (portal);
			return true;
		}
		
		return false;
	}
	/// <summary>
	/// Undoes SetPortal: removes both map entries and the four grid flags it added.
	/// </summary>
	private void _DelPortal(Portal p)
	{
		m_blockArea.PlayingStageData.PortalFromMap.Remove (p.from.ToInt ());
		m_blockArea.PlayingStageData.PortalToMap.Remove (p.to.ToInt ());
		
		m_blockArea.PlayingStageData.RemoveFlag (p.from.x, p.from.y, GridFlag.Portal);		
		m_blockArea.PlayingStageData.RemoveFlag (p.from.x, p.from.y, GridFlag.PortalStart);
		
		m_blockArea.PlayingStageData.RemoveFlag (p.to.x, p.to.y, GridFlag.Portal);		
		m_blockArea.PlayingStageData.RemoveFlag (p.to.x, p.to.y, GridFlag.PortalEnd);
	}
	
	/* Helper function for refreshing fish image */
	private void RefreshFishImage(UISprite fishImage, BearData fish)
	{
		fishImage.spriteName = "FishOnGround";
		fishImage.gameObject.SetActive(true);
		fishImage.pivot = UIWidget.Pivot.TopLeft;
		int w = (int)(m_blockArea.CurBlockWidth);
		int h = (int)(m_blockArea.CurBlockHeight);
		// A fish wider than tall is drawn with width and height swapped and rotated 90 degrees.
		// Example: Range (3,1) gives a sprite w wide and 3h tall, turned to span three columns.
		// Its y offset is (1*2-1)*(h/2) = h/2.
		if (fish.Range.x > fish.Range.y) {
			fishImage.width = w * fish.Range.y;
			fishImage.height = h * fish.Range.x;
			fishImage.transform.localEulerAngles = new Vector3 (0, 0, 90);
			fishImage.transform.localPosition = 
			new Vector3 (m_blockArea.GetXPos (fish.StartPos.x) - w / 2,
			             -m_blockArea.GetYPos (fish.StartPos.y) - (fish.Range.y * 2 - 1) * (h / 2), 0);
		} else {
			// Upright case: Range.x by Range.y blocks, with the top-left corner half a block left
			// of and above the start cell's position.
			fishImage.width = (int)(m_blockArea.CurBlockWidth * fish.Range.x);
			fishImage.height = (int)(m_blockArea.CurBlockHeight * fish.Range.y);
			fishImage.transform.localEulerAngles = new Vector3 (0, 0, 0);
			fishImage.transform.localPosition = 
			new Vector3 (m_blockArea.GetXPos (fish.StartPos.x) - w / 2,
			             -m_blockArea.GetYPos (fish.StartPos.y) + h / 2, 0);
		}
	}
	
	public void ShowFish(bool show)
	{
		// Old clones are destroyed first so repeated calls never stack sprites; show=false simply
		// leaves none.
		for (int i = 0; i < m_fishObjects.Count; i++) {
			UnityEngine.Object.Destroy (m_fishObjects [i]);
		}
		m_fishObjects.Clear ();
		if (!show) {
			return;
		}
		StageData data = m_blockArea.PlayingStageData;
		for (int i=0; i<data.BearGameList.Count; i++) {
			BearData fish = data.BearGameList[i];
			GameObject go = Util.CopyObject(baseSprite, baseSprite.transform.parent);
			m_fishObjects.Add (go);
			UISprite fishImage = go.GetComponent<UISprite>();
			RefreshFishImage (fishImage, fish);
			// Every shown fish is tinted black.
			fishImage.color = new Color(0, 0, 0);
		}
	}
	
	public void EditFish(int x, int y)
	{
		// The tapped cell itself must be free and must not have GridData 0, or the tap is ignored.
		if (CannotCreateFish (x, y)) {
			return;
		}
		// First tap: a 1x1 draft fish at the tap, with its own sprite. Later taps resize it into
		// the rectangle between the anchor and the tap.
		if (m_editingFish == null) {
			m_editingFish = new BearData();
			m_editingFishStartPos.Set (x, y);
			m_editingFish.StartPos.Set (x, y);
			m_editingFish.Range.Set (1, 1);
			m_editingFish.BearSize = 1;
			GameObject go = Util.CopyObject (baseSprite, baseSprite.transform.parent);
			m_editingFishImage = go.GetComponent<UISprite>();
			RefreshFishImage (m_editingFishImage, m_editingFish);
		} else {
			Position pos = new Position(x, y);
			int minX;
			int maxX;
			// Sorting each axis lets the rectangle grow in any direction. Example: anchor (2,3)
			// and tap (0,5) give x 0..2 and y 3..5. The result is StartPos (0,3), Range (3,3) and
			// BearSize 9.
			if (pos.x < m_editingFishStartPos.x) {
				minX = pos.x;
				maxX = m_editingFishStartPos.x;
			} else {
				minX = m_editingFishStartPos.x;
				maxX = pos.x;
			}
			int minY;
			int maxY;
			if (pos.y < m_editingFishStartPos.y) {
				minY = pos.y;
				maxY = m_editingFishStartPos.y;
			} else {
				minY = m_editingFishStartPos.y;
				maxY = pos.y;
			}
			// If any covered cell is blocked, the whole tap is dropped and the draft keeps its
			// previous rectangle.
			for (int i = minX; i <= maxX; i++) {
				for (int j = minY; j <= maxY; j++) {
					if (CannotCreateFish(i, j)) {
						return;
					}
				}
			}
			m_editingFish.StartPos.Set(minX, minY);
			m_editingFish.Range.Set(maxX - minX +1, maxY - minY + 1); 
			m_editingFish.BearSize = m_editingFish.Range.x * m_editingFish.Range.y;
			RefreshFishImage (m_editingFishImage, m_editingFish);
		}
	}
	
	public void DeleteFish(int x, int y)
	{
		bool hasChanged = false;
		StageData data = m_blockArea.PlayingStageData;
		for (int i = 0; i < data.BearGameList.Count; i++) {
			BearData fish = data.BearGameList [i];
			// Rectangles are half-open: a fish covers StartPos through StartPos+Range-1 on each
			// axis.
			if (x >= fish.StartPos.x &&	x < fish.StartPos.x + fish.Range.x &&
			    y >= fish.StartPos.y && y < fish.StartPos.y + fish.Range.y) {
				
				// Fish objects are cleared before the list changes and regenerated after it. The
				// break below removes at most one fish per tap.
				m_blockArea.ClearGroundFish();
				
				data.BearGameList.RemoveAt (i);
				data.BearCount--;
				// BearSourceMap is keyed by the fish's start cell, the same key CreateFish adds.
				data.BearSourceMap.Remove (fish.StartPos.ToInt ());
				hasChanged = true;
				
				m_blockArea.GenerateFishObject ();
				break;
			}
		}
		if (hasChanged) {
			ShowFish (true);
		}
	}
	
	/* Returns true if you can't create any more fish here */
	private bool CannotCreateFish(int x, int y)
	{
		StageData data = m_blockArea.PlayingStageData;
		for (int i=0; i<data.BearGameList.Count; i++) {
			BearData fish = data.BearGameList[i];
			// A cell inside any existing fish's rectangle blocks creation, so fish never overlap.
			if (x >= fish.StartPos.x &&	x < fish.StartPos.x + fish.Range.x &&
			    y >= fish.StartPos.y && y < fish.StartPos.y + fish.Range.y) {
				return true;
			}
		}
		// A cell whose GridData is 0 also blocks creation.
		if (data.GridData [x, y] == 0) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Commits the draft from EditFish, so a draft must exist. The fish is added to the list and to
	/// BearSourceMap as a one-element list under its start cell.
	/// </summary>
	public void CreateFish()
	{
		m_blockArea.ClearGroundFish();
		m_blockArea.PlayingStageData.BearCount++;
		m_blockArea.PlayingStageData.BearGameList.Add(m_editingFish);
		System.Collections.Generic.List<BearData> fishes = new System.Collections.Generic.List<BearData> ();
		fishes.Add (m_editingFish);
		m_blockArea.PlayingStageData.BearSourceMap.Add(m_editingFish.StartPos.ToInt(), fishes);
		// Destroys the draft sprite before the committed fish is redrawn by ShowFish.
		ClearEditFish();
		m_blockArea.GenerateFishObject ();
		ShowFish (true);
	}
	
	public void ClearEditFish()
	{
		m_editingFish = null;
		// Resetting the anchor together with the draft means the next EditFish tap starts a new
		// 1x1 fish.
		m_editingFishStartPos = Position.UnAvailablePos;
		if (m_editingFishImage != null) {
			UnityEngine.Object.Destroy (m_editingFishImage.gameObject);
		}
		m_editingFishImage = null;
	}
}


/// <summary>
/// A subclass of BlockAreaGame that adds no members; its constructor only calls the base
/// constructor.
/// </summary>
public class BlockAreaAIDebug : BlockAreaGame
{
	public BlockAreaAIDebug() : base()
	{
		
	}

}
