/*
 * Builds the visuals and runs the per-turn movement of conveyor-belt cells and paired portals on
 * the game board. GeneratePortalGameObject reads the stage's portal and transporter maps once, and
 * places portal effects, animated belt pieces, cell backgrounds and side arrows; Clear and
 * InitLogic tear down the side pieces and reset state. During play, SetNeedMove asks for a shift.
 * OnDropEnd then decides which belt chains can move and records one AutoMoveBlock per moving cell.
 * Update advances those moves each frame by elapsed time, and UpdateDropEnd writes the results
 * into the shared block, grid-data and grid-sprite arrays. InitSingleton must run before the rest,
 * because it stores those arrays and finds the template objects that every builder clones.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class GameTransporter
{
    /// <summary>
    /// Set by InitSingleton, not by the constructor, so it stays null until that call. A later call
    /// replaces it with the newer instance.
    /// </summary>
    public static GameTransporter Singleton = null;

    /// <summary>
    /// The board arrays are the caller's own arrays, not copies, because arrays are reference
    /// types. The writes in UpdateDropEnd therefore change the board the caller sees. All of them
    /// are indexed [x, y].
    /// </summary>
    private GridData[,] m_gridDatas = null;
    private CapBlock[,] m_blocks = null;

    private GridSprites[,] m_gridBackImage = null;
    private Transform m_gridInstance = null;

    /// <summary>
    /// Frame animators of every belt piece built by GeneratePortalCorner and GeneratePortalLine, so
    /// SetFramedLoop can switch them together. Clear only empties this list; it does not destroy
    /// the pieces.
    /// </summary>
    private List<FramedSprite> m_transporterFramed = new List<FramedSprite>();

    private GameObject m_TransPorterAni1 = null;                // 直线传送
    private GameObject m_TransPorterAni2 = null;                // 拐角传送

    /// <summary>
    /// Templates found under GridPool. The Generate methods clone them and parent each clone next
    /// to its template. m_transporterGrid serves only as the template for the per-cell background
    /// layer.
    /// </summary>
    private GameObject m_transporterBottom = null;
    private GameObject m_transporterTop = null;
    private GameObject m_transporterLeft = null;
    private GameObject m_transporterRight = null;
    private GameObject m_transporterGrid = null;

    /// <summary>
    /// Side-arrow clones made during generation. This class owns them, and Clear destroys each one.
    /// </summary>
    private List<GameObject> m_transporterSides = new List<GameObject>();

    /// <summary>
    /// m_hasAutoPortal turns true only after a belt cell (flag above 1) has been built; without it
    /// SetNeedMove and OnDropEnd do nothing. m_needAutoPortalMove is the pending move request that
    /// OnDropEnd consumes.
    /// </summary>
    private bool m_hasAutoPortal = false;
    private bool m_needAutoPortalMove = false;
    /// <summary>
    /// Game time at which the current belt move began; 0 means no move is running. Update and
    /// UpdateDropEnd compare it with 0.1, while IsAutoProtalMoveEnd compares it with exactly 0.
    /// </summary>
    private float m_autoMoveStartTime = 0;
    /// <summary>
    /// One entry per belt cell that shifts this turn. OnDropEnd fills it; UpdateDropEnd applies it
    /// and then empties it.
    /// </summary>
    private List<AutoMoveBlock> m_autoMoveList = new List<AutoMoveBlock>();

    protected BlockAreaGame m_blockArea;

    /// <summary>
    /// The block area supplies block scale, cell positions, and the dropping/eating state that
    /// holds a running move back.
    /// </summary>
    public GameTransporter(BlockAreaGame blockArea)
    {
        m_blockArea = blockArea;
    }

    /// <summary>
    /// Outside code can also write it. A value above 0.1 makes Update and UpdateDropEnd treat a
    /// move as running with whatever is in the move list.
    /// </summary>
    public float AutoMoveStartTime
    {
        get { return m_autoMoveStartTime; }
        set { m_autoMoveStartTime = value; }
    }

    /// <summary>
    /// Must be called before InitLogic and the Generate methods. It registers this instance as
    /// Singleton, keeps the board arrays and looks up the GridPool children by path. If a child is
    /// missing, the .gameObject access on the null result throws. The two animation templates are
    /// hidden so that only their clones show.
    /// </summary>
    public void InitSingleton(GridSprites[,] gridBackImage, CapBlock[,] blocks, GridData[,] gridDatas)
    {
        Singleton = this;
        m_gridDatas = gridDatas;
        m_blocks = blocks;

        m_gridInstance = GameState.Instance.GameArea.transform.FindChild("GridPool/GridInstance");
        m_gridBackImage = gridBackImage;

        Transform gridPool = GameState.Instance.GameArea.transform.FindChild("GridPool");
        m_TransPorterAni1 = gridPool.FindChild("TransporterAnim1").gameObject;
        m_TransPorterAni2 = gridPool.FindChild("TransporterAnim2").gameObject;
        m_TransPorterAni1.gameObject.SetActive(false);
        m_TransPorterAni2.gameObject.SetActive(false);

        m_transporterBottom = gridPool.FindChild("TransporterBottom").gameObject;
        m_transporterTop = gridPool.FindChild("TransporterTop").gameObject;
        m_transporterLeft = gridPool.FindChild("TransporterLeft").gameObject;
        m_transporterRight = gridPool.FindChild("TransporterRight").gameObject;
        m_transporterGrid = gridPool.FindChild("TransporterGrid").gameObject;
    }

    public void InitLogic()
    {
        // Every template except the background grid template gets the block scale here, and clones
        // copy it through localScale. The background layers get the same scale cell by cell in
        // GeneratePortalGameObject instead.
        Vector3 scale = new Vector3(m_blockArea.BlockScaleX, m_blockArea.BlockScaleY, 1f);
        m_TransPorterAni1.transform.localScale = scale;
        m_TransPorterAni2.transform.localScale = scale;
        m_transporterBottom.transform.localScale = scale;
        m_transporterTop.transform.localScale = scale;
        m_transporterLeft.transform.localScale = scale;
        m_transporterRight.transform.localScale = scale;

        // Drops the previous stage's side pieces and animator list before a new generation.
        Clear();

        m_needAutoPortalMove = false;
        m_hasAutoPortal = false;
    }

    /// <summary>
    /// Destroys the side-arrow clones and forgets the framed sprites. Belt pieces, backgrounds and
    /// portal effects hang off GridSprites entries and are left untouched here.
    /// </summary>
    public void Clear()
    {
        m_transporterFramed.Clear();
        for (int i = 0; i < m_transporterSides.Count; ++i)
        {
            GameObject.DestroyObject(m_transporterSides[i]);
        }
        m_transporterSides.Clear();

        m_needAutoPortalMove = false;
        m_hasAutoPortal = false;
    }

    /// <summary>
    /// Turns looping on or off for every framed belt sprite at once. UpdateDropEnd calls it with
    /// false to stop all belt animation after a move.
    /// </summary>
    public void SetFramedLoop(bool loop)
    {
        for (int i = 0; i < m_transporterFramed.Count; ++i)
        {
            m_transporterFramed[i].bLoop = loop;
        }
    }

    /// <summary>
    /// Starts looping only for cells that have an animated belt piece and a record that is not
    /// stopped. Cells whose record is stopped keep their current loop state, so they stay still
    /// only because UpdateDropEnd switched all loops off after the previous move.
    /// </summary>
    public void SetTransporterAnim()
    {
        for (int x = m_blockArea.BlockXStart; x <= m_blockArea.BlockXEnd; ++x)
        {
            for (int y = m_blockArea.BlockYStart; y <= m_blockArea.BlockYEnd; ++y)
            {
                GridSprites gridSprite = m_gridBackImage[x, y];
                if (gridSprite == null)
                {
                    continue;
                }

                if (gridSprite.layerTranspoter != null)
                {
                    Portal portal;
                    // The key is built as x + y * 100; for example, cell (3, 5) looks up 503. A
                    // cell with a piece but no record in TransporterFromMap is skipped.
                    if (GameLogic.Singleton.PlayingStageData.TransporterFromMap.TryGetValue(x + y * 100, out portal))
                    {
                        if (portal.bStoped == false)
                        {
                            gridSprite.transpoterFramedSprite.bLoop = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs once per stage build. With no portals and no transporters it does nothing, not even
    /// loading the effects. Otherwise three passes follow: effects for portal pairs, visuals for
    /// each belt cell, and a chain walk that marks belt records as processed.
    /// </summary>
    public void GeneratePortalGameObject()
    {
        StageData data = GameLogic.Singleton.PlayingStageData;
        if (data.PortalToMap.Count > 0 || data.TransporterToMap.Count > 0)
        {
            // Each effect is loaded once and then cloned for every portal end.
            UnityEngine.Object effectPortalBegin = Resources.Load("Effects/PortalStart");
            UnityEngine.Object effectPortalEnd = Resources.Load("Effects/PortalEnd");
            // The templates are shown because Instantiate copies the active state, and the belt
            // pieces must start visible.
            m_TransPorterAni1.gameObject.SetActive(true);
            m_TransPorterAni2.gameObject.SetActive(true);

            foreach (var kv in data.PortalToMap)
            {
                // Entries with flag 1 are portal pairs. Each gets a start effect at the source
                // cell and an end effect at the target cell, and either one is skipped when its
                // cell has no GridSprites.
                if(kv.Value.flag == 1)
                {
                    GridSprites gridSprite = m_gridBackImage[kv.Value.from.x, kv.Value.from.y];
                    if (gridSprite != null)
                    {
                        gridSprite.portal = UnityEngine.Object.Instantiate(effectPortalBegin) as GameObject;
                        gridSprite.portal.transform.parent = m_gridInstance.transform.parent;
                        // The board y is negated for local space. The start effect sits 50 units
                        // below the cell centre, and the end effect below sits 70 units above it.
                        gridSprite.portal.transform.localPosition = new Vector3(m_blockArea.GetXPos(kv.Value.from.x), -m_blockArea.GetYPos(kv.Value.from.x, kv.Value.from.y) - 50, 0);
                        gridSprite.portal.transform.localScale = new Vector3(1f, 1f, 1f);
                    }

                    gridSprite = m_gridBackImage[kv.Value.to.x, kv.Value.to.y];
                    if (gridSprite != null)
                    {
                        gridSprite.portal2 = UnityEngine.Object.Instantiate(effectPortalEnd) as GameObject;
                        gridSprite.portal2.transform.parent = m_gridInstance.transform.parent;
                        gridSprite.portal2.transform.localPosition = new Vector3(m_blockArea.GetXPos(kv.Value.to.x), - m_blockArea.GetYPos(kv.Value.to.x, kv.Value.to.y) + 70, 0);
                        gridSprite.portal2.transform.localScale = new Vector3(1f, 1f, 1f);
                    }
                }
            }

            foreach (var kv in data.TransporterFromMap)
            {
                // A flag above 1 marks a belt cell: from is this cell and to is the next cell the
                // belt carries into.
                if(kv.Value.flag > 1)
                {
                    Position begin = kv.Value.from;
                    Position end = kv.Value.to;

                    Portal portalRecord;
                    // The record whose target is this belt cell gives the cell that feeds it. A cell
                    // with no such record is skipped; later belt cells still get their visuals.
                    if (data.TransporterToMap.TryGetValue(begin.ToInt(), out portalRecord) == false)
                    {
                        continue;
                    }

                    // previous is the cell that feeds this one. If previous and end share neither
                    // a row nor a column, the belt turns here and gets a corner piece; otherwise
                    // it gets a straight piece. Example: with begin (3,3), previous (2,3) and end
                    // (3,4) give a corner, while previous (2,3) and end (4,3) give a line.
                    Position previous = portalRecord.from;
                    if(previous.x != end.x && previous.y != end.y)
                    {
                        GeneratePortalCorner(begin, previous, end);
                    }
                    else
                    {
                        GeneratePortalLine(begin, previous, end);
                    }

                    // Every belt cell is expected to have a GridSprites entry; this pass does not
                    // test for null the way the portal pass does.
                    GridSprites gridSprite = m_gridBackImage[begin.x, begin.y];
                    gridSprite.layerTranspoterGrid = new GridSpriteLayer(m_transporterGrid, "TransporterGrid");
                    // The background is parented beside its template and scaled here, because
                    // InitLogic does not scale the grid template.
                    gridSprite.layerTranspoterGrid.transform.parent = m_transporterGrid.transform.parent;
                    gridSprite.layerTranspoterGrid.transform.localScale = new Vector3(m_blockArea.BlockScaleX, m_blockArea.BlockScaleY);
                    gridSprite.layerTranspoterGrid.transform.localPosition = new Vector3(m_blockArea.GetXPos(begin.x), -m_blockArea.GetYPos(begin.x, begin.y), 0);
                    // This background is drawn above the belt animation pieces.
                    gridSprite.layerTranspoterGrid.depth = GameBGDepth.TranporterGrid;

                    // The background art depends on the cell's power-down; PowerDownEnum.Empty
                    // selects the empty variant.
                    PowerDownEnum powerDown = data.GetPowerDown(begin.x, begin.y);
                    if (powerDown == PowerDownEnum.Empty)
                    {
                        gridSprite.layerTranspoterGrid.spriteName = "TransportationEmpty";
                    }
                    else
                    {
                        gridSprite.layerTranspoterGrid.spriteName = "TransportationBG";
                    }

                    // 传送带箭头
                    if (IsNearByBottom(begin, end) && IsNearBy(begin, previous) == false)
                    {
                        // A side arrow is added only where the belt links to a cell that is not an
                        // orthogonal neighbour, that is, where it jumps. A cell needs one adjacent
                        // link and one far link to get one. The arrow goes on the side opposite
                        // the adjacent link. If the next cell is at y+1 and the previous one is
                        // far, a top piece with a reversed arrow marks the entry. If the previous
                        // cell is at y+1 and the next one is far, a plain top piece marks the
                        // exit. Left and right pieces use the reverse flag the other way round.
                        GeneratePortalSideTop(begin, true);
                    }
                    if (IsNearByBottom(begin, previous) && IsNearBy(begin, end) == false)
                    {
                        GeneratePortalSideTop(begin, false);
                    }

                    if (IsNearByTop(begin, end) && IsNearBy(begin, previous) == false)
                    {
                        GeneratePortalSideBottom(begin, true);
                    }
                    if (IsNearByTop(begin, previous) && IsNearBy(begin, end) == false)
                    {
                        GeneratePortalSideBottom(begin, false);
                    }

                    if (IsNearByRight(begin, end) && IsNearBy(begin, previous) == false)
                    {
                        GeneratePortalSideLeft(begin, false);
                    }
                    if (IsNearByRight(begin, previous) && IsNearBy(begin, end) == false)
                    {
                        GeneratePortalSideLeft(begin, true);
                    }

                    if (IsNearByLeft(begin, end) && IsNearBy(begin, previous) == false)
                    {
                        GeneratePortalSideRight(begin, false);
                    }
                    if (IsNearByLeft(begin, previous) && IsNearBy(begin, end) == false)
                    {
                        GeneratePortalSideRight(begin, true);
                    }

                    // Set for each belt cell that gets built; from now on SetNeedMove can request
                    // moves.
                    m_hasAutoPortal = true;
                }
            }

            // 处理传送带通路, 将已经前后可连通的进行连接
            foreach (var kv in data.TransporterFromMap)
            {
                // Walks each chain by following to. Until the walk is complete it only looks for
                // its start point. A record whose to returns to the first cell closes a loop. A
                // step of more than one cell on either axis instead moves the start to that step's
                // target. After that, each record is marked processed until the walk reaches the
                // start again. Example: loop A→B→C→A passes A, B and C unmarked, then marks A, B
                // and C and stops. A missing record logs an error and ends the walk, and an
                // already-processed record ends a walk at once.
                if (kv.Value.flag > 1)
                {
                    int firstHashPos = kv.Key;
                    int hashPos = kv.Key;
                    bool complete = false;
                    float delayTime = 0f;
                    while (true)
                    {
                        Portal current;
                        if (data.TransporterFromMap.TryGetValue(hashPos, out current) == false)
                        {
                            Position pos = Position.CreatePosition(hashPos);
                            Debug.LogError("The PortalAuto breaks at " + pos.x + "," + pos.y);
                            break;
                        }

                        if (current.bProcessed)
                        {
                            break;
                        }

                        if (complete == false)
                        {
                            if (current.to.ToInt() == firstHashPos)
                            {
                                complete = true;
                            }

                            // Example: from (3,0) to (6,0) differs by 3 in x, so (6,0) becomes the
                            // new start.
                            if (Mathf.Abs(current.from.x - current.to.x) > 1 || Mathf.Abs(current.from.y - current.to.y) > 1)
                            {
                                firstHashPos = current.to.ToInt();
                                complete = true;
                            }
                        }
                        else
                        {
                            current.bProcessed = true;
                            if (current.to.ToInt() == firstHashPos)
                            {
                                break;
                            }

                            delayTime += 0.6f;
                        }

                        hashPos = current.to.ToInt();
                    }
                }
            }
        }
    }

    /// <summary>
    /// True only for orthogonal neighbours at distance one. Diagonal cells and the same cell give
    /// false.
    /// </summary>
    private bool IsNearBy(Position pos1, Position pos2)
    {
        if (pos1.x == pos2.x && Mathf.Abs(pos1.y - pos2.y) == 1)
        {
            return true;
        }

        if (pos1.y == pos2.y && Mathf.Abs(pos1.x - pos2.x) == 1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each directional test names where the second position lies relative to cur, on the same row
    /// or column. NearByLeft means left.x == cur.x - 1, NearByRight means x + 1, NearByTop means
    /// top.y == cur.y - 1, and NearByBottom means y + 1.
    /// </summary>
    private bool IsNearByLeft(Position cur, Position left)
    {
        if (cur.y == left.y && cur.x == left.x + 1)
        {
            return true;
        }
        return false;
    }

    private bool IsNearByRight(Position cur, Position right)
    {
        if (cur.y == right.y && cur.x == right.x - 1)
        {
            return true;
        }
        return false;
    }

    private bool IsNearByTop(Position cur, Position top)
    {
        if (cur.x == top.x && cur.y == top.y + 1)
        {
            return true;
        }
        return false;
    }

    private bool IsNearByBottom(Position cur, Position bottom)
    {
        if (cur.x == bottom.x && cur.y == bottom.y - 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clones the left-side template onto the cell, registers it so Clear can destroy it, and shows
    /// it. A reversed arrow turns by 270 degrees. The base sprite is also flipped vertically, which
    /// none of the other three sides do.
    /// </summary>
    private void GeneratePortalSideLeft(Position pos, bool reverseArrow)
    {
        GameObject viewObject = UnityEngine.Object.Instantiate<GameObject>(m_transporterLeft);
        viewObject.name = "TransporterSideLeft_" + pos.x + "_" + pos.y;
        viewObject.transform.parent = m_transporterLeft.transform.parent;
        viewObject.transform.localScale = m_transporterLeft.transform.localScale;
        viewObject.transform.localPosition = new Vector3(m_blockArea.GetXPos(pos.x), -m_blockArea.GetYPos(pos.x, pos.y), 0);
        m_transporterSides.Add(viewObject);
        viewObject.gameObject.SetActive(true);

        if (reverseArrow)
        {
            viewObject.transform.FindChild("Arrow").localRotation = Quaternion.Euler(0, 0, 270);
        }

        UISprite sprite = viewObject.transform.FindChild<UISprite>("Sprite");
        sprite.flip = UIBasicSprite.Flip.Vertically;
    }

    /// <summary>
    /// Built the same way as the left side, except that a reversed arrow turns by -270 degrees and
    /// the sprite is not flipped.
    /// </summary>
    private void GeneratePortalSideRight(Position pos, bool reverseArrow)
    {
        GameObject viewObject = UnityEngine.Object.Instantiate<GameObject>(m_transporterRight);
        viewObject.name = "TransporterSideRight_" + pos.x + "_" + pos.y;
        viewObject.transform.parent = m_transporterRight.transform.parent;
        viewObject.transform.localScale = m_transporterRight.transform.localScale;
        viewObject.transform.localPosition = new Vector3(m_blockArea.GetXPos(pos.x), - m_blockArea.GetYPos(pos.x, pos.y), 0);
        m_transporterSides.Add(viewObject);
        viewObject.gameObject.SetActive(true);

        if (reverseArrow)
        {
            viewObject.transform.FindChild("Arrow").localRotation = Quaternion.Euler(0, 0, -270);
        }
    }

    /// <summary>
    /// Top and bottom sides are built in the same way; a reversed arrow turns by 180 degrees.
    /// </summary>
    private void GeneratePortalSideTop(Position pos, bool reverseArrow)
    {
        GameObject viewObject = UnityEngine.Object.Instantiate<GameObject>(m_transporterTop);
        viewObject.name = "TransporterSideTop_" + pos.x + "_" + pos.y;
        viewObject.transform.parent = m_transporterTop.transform.parent;
        viewObject.transform.localScale = m_transporterTop.transform.localScale;
        viewObject.transform.localPosition = new Vector3(m_blockArea.GetXPos(pos.x), -m_blockArea.GetYPos(pos.x, pos.y), 0);
        m_transporterSides.Add(viewObject);
        viewObject.gameObject.SetActive(true);

        if (reverseArrow)
        {
            viewObject.transform.FindChild("Arrow").localRotation = Quaternion.Euler(0, 0, 180);
        }
    }

    private void GeneratePortalSideBottom(Position pos, bool reverseArrow)
    {
        GameObject viewObject = UnityEngine.Object.Instantiate<GameObject>(m_transporterBottom);
        viewObject.name = "TransporterSideBottom_" + pos.x + "_" + pos.y;
        viewObject.transform.parent = m_transporterBottom.transform.parent;
        viewObject.transform.localScale = m_transporterBottom.transform.localScale;
        viewObject.transform.localPosition = new Vector3(m_blockArea.GetXPos(pos.x), -m_blockArea.GetYPos(pos.x, pos.y), 0);
        m_transporterSides.Add(viewObject);
        viewObject.gameObject.SetActive(true);

        if (reverseArrow)
        {
            viewObject.transform.FindChild("Arrow").localRotation = Quaternion.Euler(0, 0, 180);
        }
    }

    /// <summary>
    /// Builds an animated corner piece from the corner template and stores it and its framed sprite
    /// on the cell's GridSprites. It then picks a rotation and flip from where from and to lie.
    /// Each of the eight tests below matches one arrangement of from and to around currPos.
    /// Example: with currPos (3,3), to (4,3) and from (3,4), the first test matches and the piece
    /// rotates by -270.
    /// </summary>
    private void GeneratePortalCorner(Position currPos, Position fromPos, Position toPos)
    {
        GridSprites gridSprite = m_gridBackImage[currPos.x, currPos.y];
        gridSprite.layerTranspoter = UnityEngine.Object.Instantiate<GameObject>(m_TransPorterAni2.gameObject).GetComponent<UISprite>();
        UISprite layerTranspoter = gridSprite.layerTranspoter;
        layerTranspoter.name = "Transporter2_" + currPos.x + "_" + currPos.y;
        layerTranspoter.transform.parent = m_TransPorterAni2.transform.parent; ;
        layerTranspoter.transform.localScale = m_TransPorterAni2.transform.localScale;
        layerTranspoter.transform.localPosition = new Vector3(m_blockArea.GetXPos(currPos.x), -m_blockArea.GetYPos(currPos.x, currPos.y), 0);
        layerTranspoter.depth = GameBGDepth.Tranporter;
        FramedSprite framedSprite = layerTranspoter.GetComponent<FramedSprite>();
        gridSprite.transpoterFramedSprite = framedSprite;
        framedSprite.prefix = "Transportation2_";
        m_transporterFramed.Add(framedSprite);

        if (currPos.x + 1 == toPos.x && currPos.y + 1 == fromPos.y)
        {
            layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -270);
        }
        if (currPos.x + 1 == fromPos.x && currPos.y + 1 == toPos.y)
        {
            layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, 0);
            layerTranspoter.flip = UIBasicSprite.Flip.Vertically;
        }
        if (currPos.x - 1 == fromPos.x && currPos.y + 1 == toPos.y)
        {
            layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
        if (currPos.x - 1 == toPos.x && currPos.y + 1 == fromPos.y)
        {
            layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -90);
            layerTranspoter.flip = UIBasicSprite.Flip.Vertically;
        }
        if (currPos.x - 1 == toPos.x && currPos.y - 1 == fromPos.y)
        {
            layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -90);
        }
        if (currPos.x - 1 == fromPos.x && currPos.y - 1 == toPos.y)
        {
            layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -180);
            layerTranspoter.flip = UIBasicSprite.Flip.Vertically;
        }
        if (currPos.x + 1 == fromPos.x && currPos.y - 1 == toPos.y)
        {
            layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -180);
        }
        if (currPos.x + 1 == toPos.x && currPos.y - 1 == fromPos.y)
        {
            layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -270);
            layerTranspoter.flip = UIBasicSprite.Flip.Vertically;
        }

        // If from shares neither a row nor a column with currPos, the belt arrives here by a jump.
        // The corner is then replaced by a straight piece, with prefix and name switched, that
        // points toward to: 0 for x+1, -180 for x-1, -90 for y+1 and -270 for y-1. Any flip set
        // above remains.
        if (currPos.x != fromPos.x && currPos.y != fromPos.y)
        {
            framedSprite.gameObject.name = "Transporter1_" + currPos.x + "_" + currPos.y;
            framedSprite.prefix = "Transportation1_";

            if (toPos.x == currPos.x - 1)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -180);
            }
            else if (toPos.x == currPos.x + 1)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            else if (toPos.y == currPos.y + 1)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -90);
            }
            else if (toPos.y == currPos.y - 1)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -270);
            }
        }
        else if (currPos.x != toPos.x && currPos.y != toPos.y)
        {
            // If instead to lies off currPos's row and column, the belt leaves by a jump. The
            // straight piece then follows the direction of arrival: 0 when coming from x-1, -180
            // from x+1, -90 from y-1 and -270 from y+1.
            framedSprite.gameObject.name = "Transporter1_" + currPos.x + "_" + currPos.y;
            framedSprite.prefix = "Transportation1_";

            if (currPos.x == fromPos.x + 1)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            else if (currPos.x == fromPos.x - 1)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -180);
            }
            else if (currPos.y == fromPos.y + 1)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -90);
            }
            else if (currPos.y == fromPos.y - 1)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -270);
            }
        }
    }

    // 传送带直线
    private void GeneratePortalLine(Position currPos, Position fromPos, Position toPos)
    {
        // Builds a straight belt piece in the same way as the corner, using the same angles: 0
        // toward x+1, -180 toward x-1, -90 toward y+1 and -270 toward y-1. The branches are tried
        // in order. A to that is an orthogonal neighbour decides first; next a from or to that
        // shares neither row nor column; then a far from; then a far to.
        GridSprites gridSprite = m_gridBackImage[currPos.x, currPos.y];
        gridSprite.layerTranspoter = UnityEngine.Object.Instantiate<GameObject>(m_TransPorterAni1).GetComponent<UISprite>();
        gridSprite.layerTranspoter.name = "Transporter1_" + currPos.x + "_" + currPos.y;
        gridSprite.layerTranspoter.transform.parent = m_TransPorterAni1.transform.parent; ;
        gridSprite.layerTranspoter.transform.localScale = m_TransPorterAni1.transform.localScale;
        gridSprite.layerTranspoter.transform.localPosition = new Vector3(m_blockArea.GetXPos(currPos.x), -m_blockArea.GetYPos(currPos.x, currPos.y), 0);
        gridSprite.layerTranspoter.depth = GameBGDepth.Tranporter;
        FramedSprite framedSprite = gridSprite.layerTranspoter.GetComponent<FramedSprite>();
        gridSprite.transpoterFramedSprite = framedSprite;
        m_transporterFramed.Add(framedSprite);

        UISprite layerTranspoter = gridSprite.layerTranspoter;

        if (currPos.x == toPos.x - 1)
        {
            layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
        else if (currPos.x == toPos.x + 1)
        {
            layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -180);
        }
        else if (currPos.y == toPos.y + 1)
        {
            layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -270);
        }
        else if (currPos.y == toPos.y - 1)
        {
            layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -90);
        }
        else if (currPos.x != fromPos.x && currPos.y != fromPos.y)
        {
            // Here from shares neither row nor column with currPos, so an adjacent to cannot
            // exist, and the piece is set by whichever side to lies on.
            if (toPos.x == currPos.x + 1)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            else if (toPos.x == currPos.x - 1)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -180);
            }
            else if (toPos.y == currPos.y + 1)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -90);
            }
            else if (toPos.y == currPos.y - 1)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -270);
            }
        }
        else if (currPos.x != toPos.x && currPos.y != toPos.y)
        {
            if (currPos.x == fromPos.x + 1)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            else if (currPos.x == fromPos.x - 1)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -180);
            }
            else if (currPos.y == fromPos.y + 1)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -90);
            }
            else if (currPos.y == fromPos.y - 1)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -270);
            }
        }
        else if (currPos.x == fromPos.x && currPos.y != fromPos.y)
        {
            // Here to is not adjacent and from lies on the same column, so the piece keeps the
            // direction of arrival. Example: currPos (4,9), from (4,8) and to (4,0) give -90, the
            // same angle as a piece pointing toward y+1.
            if (currPos.y > fromPos.y)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -90);
            }
            else
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -270);
            }
        }
        else if (currPos.x != fromPos.x && currPos.y == fromPos.y)
        {
            if (currPos.x > fromPos.x)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            else
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -180);
            }
        }
        else if (currPos.x == toPos.x && currPos.y != toPos.y)
        {
            // Reached only when from equals currPos, because every other position of from is
            // caught by an earlier branch; to alone then sets the angle.
            if (toPos.y > currPos.y)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -90);
            }
            else
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -270);
            }
        }
        else if (currPos.x != toPos.x && currPos.y == toPos.y)
        {
            if (currPos.x > toPos.x)
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            else
            {
                layerTranspoter.transform.localEulerAngles = new Vector3(0, 0, -180);
            }
        }
    }

    /// <summary>
    /// Only records the request when belts exist; the move itself is worked out in OnDropEnd.
    /// </summary>
    public void SetNeedMove()
    {
        if (m_hasAutoPortal)
        {
            m_needAutoPortalMove = true;
        }
    }

    /// <summary>
    /// Called after a drop ends, and does nothing unless a request is pending. It consumes the
    /// request and then makes four passes. It clears stop and processed marks, finds blocked chains
    /// and stops them, clears processed marks again, and builds one AutoMoveBlock per cell of each
    /// chain still running. A move starts only if at least one block was built.
    /// </summary>
    public void OnDropEnd()
    {
        if (m_hasAutoPortal && m_needAutoPortalMove)
        {
            m_needAutoPortalMove = false;
            m_autoMoveList.Clear();

            StageData gamedata = GameLogic.Singleton.PlayingStageData;
            foreach (var kv in gamedata.TransporterFromMap)
            {
                if (kv.Value.flag > 1)
                {
                    kv.Value.bStoped = false;
                    kv.Value.bProcessed = false;
                }
            }
            foreach (var kv in gamedata.TransporterFromMap)
            {
                if (kv.Value.flag > 1)
                {
                    // Walks forward from this cell. The first step whose target cell fails
                    // CheckBlockTransporter ends the walk as blocked. Otherwise each record is
                    // marked processed until the walk returns to its start. Records marked by an
                    // earlier walk end this walk at once. Example: in loop A→B→C→A where the check
                    // fails on A, A and B get marked and the walk stops at C as blocked.
                    int firstHashPos = kv.Key;
                    int hashPos = kv.Key;
                    bool onBlock = false;
                    while (true)
                    {
                        Portal current;
                        if (gamedata.TransporterFromMap.TryGetValue(hashPos, out current) == false)
                        {
                            Position pos = Position.CreatePosition(hashPos);
                            Debug.LogError("The PortalAuto breaks at " + pos.x + "," + pos.y);
                            break;
                        }

                        if (current.bProcessed)
                        {
                            break;
                        }

                        if (onBlock == false && gamedata.CheckBlockTransporter(current.to.x, current.to.y) == false)
                        {
                            onBlock = true;
                            break;
                        }

                        current.bProcessed = true;
                        if (current.to.ToInt() == firstHashPos)
                        {
                            break;
                        }

                        hashPos = current.to.ToInt();
                    }

                    if (onBlock)
                    {
                        // 如果遇到阻挡, 那么需要将这一路都停下来
                        hashPos = firstHashPos;
                        // A blocked chain is stopped as a whole. This second walk sets bStoped on
                        // every record from the start round to the record whose to is the start,
                        // so no cell of that chain moves this turn.
                        while (true)
                        {
                            Portal current;
                            if (gamedata.TransporterFromMap.TryGetValue(hashPos, out current) == false)
                            {
                                Position pos = Position.CreatePosition(hashPos);
                                Debug.LogError("The PortalAuto breaks at " + pos.x + "," + pos.y);
                                break;
                            }
                            current.bStoped = true;
                            if (current.to.ToInt() == firstHashPos)
                            {
                                break;
                            }
                            hashPos = current.to.ToInt();
                        }

                    }
                }
            }

            // Processed marks are cleared again so the next pass can use them to give each moving
            // record exactly one AutoMoveBlock.
            foreach (var kv in gamedata.TransporterFromMap)
            {
                if (kv.Value.flag > 1)
                {
                    kv.Value.bProcessed = false;
                }
            }

            // 处理传送带通路, 将已经前后可连通的进行连接
            foreach (var kv in gamedata.TransporterFromMap)
            {
                // Builds moves only for chains that are still running. Each step takes the from
                // cell's block, grid sprite and HP into an AutoMoveBlock bound for to. HP is 0
                // when the cell has no GridData.
                if (kv.Value.flag > 1 && kv.Value.bStoped == false && kv.Value.bProcessed == false)
                {
                    int firstHashPos = kv.Key;
                    int hashPos = kv.Key;
                    while (true)
                    {
                        Portal current;
                        if (gamedata.TransporterFromMap.TryGetValue(hashPos, out current) == false)
                        {
                            Position pos = Position.CreatePosition(hashPos);
                            Debug.LogError("The PortalAuto breaks at " + pos.x + "," + pos.y);
                            break;
                        }

                        CapBlock currentBlock = m_blocks[current.from.x, current.from.y];
                        GridSprites gridSprite = m_gridBackImage[current.from.x, current.from.y];
                        int HP = 0;
                        if (m_gridDatas[current.from.x, current.from.y] != null)
                        {
                            HP = m_gridDatas[current.from.x, current.from.y].HP;
                        }
                        AutoMoveBlock autoBlock = new AutoMoveBlock(m_blockArea, current, currentBlock, gridSprite, HP);
                        m_autoMoveList.Add(autoBlock);

                        current.bProcessed = true;
                        if (current.to.ToInt() == firstHashPos)
                        {
                            break;
                        }
                        hashPos = current.to.ToInt();
                    }
                }
            }

            // The start time is stamped only when something moves, so IsAutoProtalMoveEnd stays
            // true when every chain is stopped. SetTransporterAnim then loops the animation of the
            // cells that were not stopped.
            if (m_autoMoveList.Count > 0)
            {
                m_autoMoveStartTime = Timer.GetGameTimeSinceStartUp();

                SetTransporterAnim();
            }
        }
    }

    /// <summary>
    /// True when no request is pending and no move is running. m_autoMoveStartTime only returns to
    /// exactly 0 in UpdateDropEnd or through the setter.
    /// </summary>
    public bool IsAutoProtalMoveEnd()
    {
        return (m_needAutoPortalMove == false && m_autoMoveStartTime == 0);
    }

    /// <summary>
    /// While a move is running, each frame drives every AutoMoveBlock with progress t = elapsed /
    /// CustomConfig.AutoMoveDuration; for example, 0.3 s into a 0.6 s duration gives t = 0.5. A
    /// start time in the future holds the move back. Frames are skipped while the board is dropping
    /// or eating, but elapsed time keeps counting, so t is not clamped and can pass 1 before
    /// UpdateDropEnd finishes the move.
    /// </summary>
    public void Update()
    {
        if (m_autoMoveStartTime > 0.1f)
        {
            if (Timer.GetGameTimeSinceStartUp() > m_autoMoveStartTime && m_blockArea.HasDropingOrEating() == false)
            {
                float t = (Timer.GetGameTimeSinceStartUp() - m_autoMoveStartTime) / CustomConfig.AutoMoveDuration;
                for (int i = 0; i < m_autoMoveList.Count; i++)
                {
                    var autoBlock = m_autoMoveList[i];
                    autoBlock.Update(t);
                    GameLogic.Singleton.RefreshBlockPos(autoBlock.from);
                }
            }
        }
    }

    /// <summary>
    /// Finishes a move once the full duration has passed and nothing is dropping or eating, and
    /// returns true only on that call. Each AutoMoveBlock writes its block, HP, background and
    /// power-down into its target cell. Source cells are not cleared here; in a closed chain each
    /// source is also some record's target and gets overwritten. The values were read from the
    /// arrays in OnDropEnd, so the order of writes across the list does not change the result.
    /// </summary>
    public bool UpdateDropEnd()
    {
        if (m_autoMoveStartTime > 0.1f && m_blockArea.HasDropingOrEating() == false)
        {
            if (Timer.GetGameTimeSinceStartUp() - m_autoMoveStartTime > CustomConfig.AutoMoveDuration)
            {
                for (int i = 0; i < m_autoMoveList.Count; i++)
                {
                    var autoBlock = m_autoMoveList[i];

                    m_blocks[autoBlock.to.x, autoBlock.to.y] = autoBlock.block;
                    // Each block whose MoveEnd returns true adds one to the game's dropping count.
                    if (autoBlock.MoveEnd())
                    {
                        GameLogic.Singleton.ChangeDroppingCount(1);
                    }

                    if (m_gridDatas[autoBlock.to.x, autoBlock.to.y] != null)
                    {
                        m_gridDatas[autoBlock.to.x, autoBlock.to.y].HP = autoBlock.HP;
                    }
                    m_gridBackImage[autoBlock.to.x, autoBlock.to.y].ResetByAutoMove(autoBlock);

                    GameLogic.Singleton.PlayingStageData.SetPowerDown(autoBlock.to.x, autoBlock.to.y, autoBlock.blockEnum);

                    if (autoBlock.block != null)
                    {
                        // The depth follows the new row. Entries made from an empty cell carry a
                        // null block and are skipped.
                        autoBlock.block.SetDepthByPosition(autoBlock.to.y);
                    }
                }

                // Setting the start time back to 0 stops Update's work and lets
                // IsAutoProtalMoveEnd report true. Looping is then switched off for every belt
                // piece.
                m_autoMoveList.Clear();
                m_autoMoveStartTime = 0;
                SetFramedLoop(false);

                return true;
            }
        }
        return false;
    }
}
