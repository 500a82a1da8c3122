/*
 * Holds one puzzle stage's layout and rules and prepares them for play. LoadStageData resolves a
 * file name through GetStageFileName and deserializes the stage twice, once into the instance and
 * once into its independent Copy, then runs Init(levelNum) on both to pad grids and derive counts.
 * GridData holds bit flags per cell and PowerDownData holds one PowerDownEnum per cell. Ropes,
 * boxes, cages and cream are saved as flat [cellIndex, value] pair lists, and the parameterless
 * Init() mirrors them into [JsonIgnore] maps. IsLocked, CheckPosCanDropDown and the Add/Del
 * editing methods read or write those maps, so Init() must run before any of them.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using System.Linq;

public class StageData
{
	#region jelly count

	/// <summary>
	/// Derived and not saved; only RefreshJellyCount sets it.
	/// </summary>
	[JsonIgnore]
	public int JellyCount;

	[JsonIgnore]
	public int CreamCount { get; set; }

	[JsonIgnore]
	public int MushroomCreatorCount { get; set; }

	/// <summary>
	/// Counts each Ice cell as 1 and each IceDouble cell as 2. For example, 3 Ice cells and 2
	/// IceDouble cells give 3 + 2*2 = 7. A cell with both flags logs an error and still counts 1 +
	/// 2 = 3.
	/// </summary>
	public void RefreshJellyCount()
	{
		int simpleCount = 0;
		int doubleCount = 0;

		JellyCount = 0;

		bool hasSimple = false;
		for (int i = 0; i < GameUtil.BlockCountX; i++)
		{
			for (int j = 0; j < GameUtil.BlockCountY; j++)
			{
				// Reset for each cell so the overlap check only compares the two flags of the same
				// cell.
				hasSimple = false;
				if (CheckGridFlag(i, j, GridFlag.Ice))
				{
					simpleCount++;
					hasSimple = true;
				}

				if (CheckGridFlag(i, j, GridFlag.IceDouble))
				{
					if (hasSimple)
					{
						UnityEngine.Debug.LogError("Jelly overlaps in " + i + " " + j);
					}

					doubleCount++;
				}
			}
		}

		JellyCount = simpleCount + doubleCount * 2;
	}
	#endregion

	/// <summary>
	/// The JSON key names differ from the field names, so renaming a field is safe, but changing a
	/// JsonProperty string stops existing stage files from filling it.
	/// </summary>
	[JsonProperty("NutMaxCount")]
	public int GiftMaxInScreen = 3;
	[JsonProperty("NutInitCount")]
	public int GiftInitCount = 1;
	[JsonProperty("NutStep")]
	public int GiftCreateSpace = 10;
	[JsonProperty("NutMinCount")]
	public int GiftMinInScreen;
	public int WindmillMinCount = 0;
	public int WindmillCrateSpace = 0;
	public int WindmillHp = 0;
	public int TimeBombMinCount = 0;
	public int TimeBombCountDown;
	public int TimeBombCreateSpace;
	public int GenRandBoxInterval = 0;
	public int GenRandBoxMinCount = 0;
	public int RuneMinCount = 0;
	public int RuneMaxCount = 0;
	public int PlusMaxCount = 3;
	public int PlusInitCount = 1;
	public int PlusStepMin = 5;
	public int PlusStepMax = 10;
	public int[] RandBoxConfig = null;
	public int RandItemID = 5;
	public int PlusStartTime = 0;
	/// <summary>
	/// Read and written under the key "UseColorArray".
	/// </summary>
	[JsonProperty("UseColorArray")]
	public int FixupStageInit = 0;
	/// <summary>
	/// These [JsonIgnore] counters start at zero and are summed by Init(int) with +=, without being
	/// reset first.
	/// </summary>
	[JsonIgnore]
	public int RandBoxCount = 0;

	[JsonIgnore]
	public int TimeBombInitCount = 0;
	[JsonIgnore]
	public int SeedAndNestCount = 0;
	[JsonIgnore]
	public int TimeBombSingleCountDown = 0;
    [JsonIgnore]
	public int GiftTotalCount;
	[JsonIgnore]
	public int StoneCount;
	public int StepLimit;

	public int ColorCount = 7;
	public int Seed;
	public int BearCount = 0;
    public int EnergyLevel = 0;
    public StageBoss Boss = null;
	public StageBlockMulti[,] FixedMultiBlock = null;

	public bool IsHardStage = false;
	
	/// <summary>
	/// One int of GridFlag bits per cell, sized BlockCountX by BlockCountY; a value of 0 means the
	/// cell has no flags at all.
	/// </summary>
	[JsonProperty("GridData1")]
	public int[,] GridData = new int[GameUtil.BlockCountX, GameUtil.BlockCountY];
	
	/// <summary>
	/// Stores a PowerDownEnum per cell as an int; None and Start are the values CheckDropAble
	/// accepts.
	/// </summary>
	[JsonProperty("PowerDownData1")]
	public int[,] PowerDownData = new int[GameUtil.BlockCountX, GameUtil.BlockCountY];

	[JsonIgnore]
	public bool[,] SpecialStaticBlocksMap;

	/// <summary>
	/// Indexed by (int)TDirection, with four boolean grids that are each one larger than the board
	/// on both axes.
	/// </summary>
	[JsonIgnore]
	public bool[][,] RopeMap;

	[JsonIgnore]
	public int[,] BoxMap;

	[JsonIgnore]
	public int[,] CageMap;

	[JsonIgnore]
	public int[,] CreamMap;
	
	public List<CollectData> CollectTargets = new List<CollectData>();

	[JsonProperty("StagePortalToMap")]
	public Dictionary<int, Portal> PortalToMap = new Dictionary<int, Portal>();

	[JsonProperty("StagePortalFromMap")]
	public Dictionary<int, Portal> PortalFromMap = new Dictionary<int, Portal>();

	[JsonProperty("StageTransporterToMap")]
	public Dictionary<int, Portal> TransporterToMap = new Dictionary<int, Portal>();

	[JsonProperty("StageTransporterFromMap")]
	public Dictionary<int, Portal> TransporterFromMap = new Dictionary<int, Portal>();

	[JsonProperty("StageBearSourceMap")]
	public Dictionary<int, List<BearData>> BearSourceMap = new Dictionary<int, List<BearData>>();

	/// <summary>
	/// Filled by CreateRandomBear with the bears chosen for a round.
	/// </summary>
	[JsonIgnore]
	public List<BearData> BearGameList = new List<BearData>();

	[JsonProperty("StageStaticBlockMap")]
	public Dictionary<int, StageBlock> StaticBlockMap = new Dictionary<int, StageBlock>();

	/// <summary>
	/// Entry k holds the weight of color k+1. Init(int) expands the weights into ColorWeightValues;
	/// for example, [2,1] becomes [color 1, color 1, color 2].
	/// </summary>
	public List<int> ColorWeights = new List<int>();
	[JsonIgnore]
	public List<TBlockColor> ColorWeightValues = new List<TBlockColor>();

	/// <summary>
	/// Stored as flat pairs: cell index from Position.ToInt, then a direction mask in which bit 1
	/// means Up and bit 8 means Left.
	/// </summary>
	[JsonProperty("StageRopes")]
	public List<int> Ropes = new List<int>();

	/// <summary>
	/// Each list stores pairs of a cell index and an hp value; only AddLayerData and DelLayerData
	/// keep them in step with their maps.
	/// </summary>
	public List<int> Box = new List<int>();
	public List<int> Cage = new List<int>();
	public List<int> Cream = new List<int>();
	public List<int> DynamicCageIce = new List<int>();

	/// <summary>
	/// A second, separate deserialization of the same stage text, made by LoadStageData and
	/// initialised alongside the main instance.
	/// </summary>
	[JsonIgnore]
	public StageData Copy = null;

	private ConfigOperator _config = null;
	
	/// <summary>
	/// Builds the [JsonIgnore] maps from the pair lists, migrates legacy power-down codes into
	/// layers and counts cream. Init(int) does not call it, so it has to be run on its own.
	/// </summary>
	public void Init()
	{
		// reset data
		SpecialStaticBlocksMap = new bool[GameUtil.BlockCountX, GameUtil.BlockCountY];

		RopeMap = new bool[4][,];
		for (int i = 0; i < 4; i++)
		{
			RopeMap[i] = new bool[GameUtil.BlockCountX + 1, GameUtil.BlockCountY + 1];
		}

		Position pos;
		// calc rope
		pos = new Position();
		// Count / 2 reads complete pairs only, so a trailing unpaired element is skipped.
		for (int i = 0; i < Ropes.Count / 2; i++)
		{
			pos.FromInt(Ropes[i * 2]);
			int dir = Ropes[i * 2 + 1];

			// A rope stored once sets both sides of the edge. For example, the pair (cell (2,3),
			// 9) sets Up at (2,3), Down at (2,2), Left at (2,3) and Right at (1,3).
			bool hasRopeUp = (dir & 1) == 1;
			bool hasRopeLeft = (dir & 8) == 8;

			if (hasRopeUp)
			{
				RopeMap[(int)TDirection.EDir_Up][pos.x, pos.y] = true;
				// A cell in row y = 0 has no cell at y - 1, so only its own side is marked.
				if (pos.y - 1 >= 0)
				{
					RopeMap[(int)TDirection.EDir_Down][pos.x, pos.y - 1] = true;
				}
			}

			if (hasRopeLeft)
			{
				RopeMap[(int)TDirection.EDir_Left][pos.x, pos.y] = true;
				if (pos.x - 1 >= 0)
				{
					RopeMap[(int)TDirection.EDir_Right][pos.x - 1, pos.y] = true;
				}
			}
		}

		// calc box
		BoxMap = new int[GameUtil.BlockCountX, GameUtil.BlockCountY];
		// The map holds the hp value; a later pair for the same cell overwrites an earlier one.
		for (int i = 0; i < Box.Count / 2; i++)
		{
			pos.FromInt(Box[i * 2]);
			BoxMap[pos.x, pos.y] = Box[i * 2 + 1];
		}

		// calc cage
		CageMap = new int[GameUtil.BlockCountX, GameUtil.BlockCountY];
		for (int i = 0; i < Cage.Count / 2; i++)
		{
			pos.FromInt(Cage[i * 2]);
			CageMap[pos.x, pos.y] = Cage[i * 2 + 1];
		}

		// calc cream
		CreamMap = new int[GameUtil.BlockCountX, GameUtil.BlockCountY];
		for (int i = 0; i < Cream.Count / 2; i++)
		{
			pos.FromInt(Cream[i * 2]);
			CreamMap[pos.x, pos.y] = Cream[i * 2 + 1];
		}

		// The order matters. The maps must exist first because the migration writes into them
		// through AddCream, AddCage and AddBox, and cream is counted last so that migrated cream
		// is included.
		CheckDataUpdate();

		CalcSelfGrownCount();
	}

	/// <summary>
	/// Replaces legacy codes with layer entries. CreamOld becomes cream hp 1, and the cell's flags
	/// are cleared except NotGenerateCap. CageOld becomes cage hp 1 and CageDoubleOld cage hp 2.
	/// Each case also sets the power-down to None.
	/// </summary>
	private void CheckDataUpdate()
	{
		for (int i = 0; i < GameUtil.BlockCountX; i++)
		{
			for (int j = 0; j < GameUtil.BlockCountY; j++)
			{
				PowerDownEnum type = GetPowerDown(i, j);
				if (type == PowerDownEnum.CreamOld)
				{
					AddCream(new Position(i, j), 1);
					SetPowerDown(i, j, PowerDownEnum.None);
					RemoveAllFlags(i, j);
					AddFlag(i, j, GridFlag.NotGenerateCap);
				}

				if (type == PowerDownEnum.CageOld)
				{
					AddCage(new Position(i, j), 1);
					SetPowerDown(i, j, PowerDownEnum.None);
				}

				if (type == PowerDownEnum.CageDoubleOld)
				{
					AddCage(new Position(i, j), 2);
					SetPowerDown(i, j, PowerDownEnum.None);
				}

				if (type >= PowerDownEnum.Box1 && type <= PowerDownEnum.Box5)
				{
					// Old box codes map to box hp in declaration order: Box1 gives 1, the next
					// value gives 2, up to Box5.
					AddBox(new Position(i, j), (int)type - (int)PowerDownEnum.Box1 + 1);
					SetPowerDown(i, j, PowerDownEnum.None);
				}
			}
		}
	}

	/// <summary>
	/// Returns true if any bit of flag is set, so a combined mask matches a cell that has just one
	/// of its bits.
	/// </summary>
	public bool CheckGridFlag(int x, int y, GridFlag flag)
	{
		if ((GridData[x, y] & (int)flag) > 0)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public void AddFlag(int x, int y, GridFlag flag)
	{
		GridData[x, y] |= (int)flag;
	}

	/// <summary>
	/// Takes a raw int, so several flags can be ORed in at once.
	/// </summary>
	public void AddFlag(int x, int y, int flag)
	{
		GridData[x, y] |= flag;
	}

	public void RemoveFlag(int x, int y, GridFlag flag)
	{
		GridData[x, y] &= ~(int)flag;
	}

	/// <summary>
	/// Leaves GridData at 0, which makes CheckPosCanDropDown return false for that cell.
	/// </summary>
	public void RemoveAllFlags(int x, int y)
	{
		GridData[x, y] = 0;
	}

	public bool CheckDropAble(int x, int y)
	{
		return PowerDownData[x, y] == (int)PowerDownEnum.None || PowerDownData[x, y] == (int)PowerDownEnum.Start;
	}

	/// <summary>
	/// Returns true for None, Start, the inclusive range Mouse through MouseMulti, or a cell locked
	/// by box, cage or cream. The last test needs the maps built by Init().
	/// </summary>
	public bool CheckBlockTransporter(int x, int y)
	{
		int type = PowerDownData[x, y];
		if (type == (int)PowerDownEnum.None)
		{
			return true;
		}

		if (type == (int)PowerDownEnum.Start)
		{
			return true;
		}

		if (type >= (int)PowerDownEnum.Mouse && type <= (int)PowerDownEnum.MouseMulti)
		{
			return true;
		}

		if (IsLocked(x, y))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns false for a locked cell or any power-down from Portal_Out to Transporter_In
	/// inclusive, by enum order.
	/// </summary>
	public bool CanClearAround(int x, int y)
	{
		if (IsLocked(x, y))
		{
			return false;
		}

		PowerDownEnum powerDown = (PowerDownEnum)PowerDownData[x, y];
		if (powerDown >= PowerDownEnum.Portal_Out && powerDown <= PowerDownEnum.Transporter_In)
		{
			return false;
		}

		return true;
	}

	public void SetPowerDown(int x, int y, PowerDownEnum block)
	{
		PowerDownData[x, y] = (int)block;
	}

	public PowerDownEnum GetPowerDown(int x, int y)
	{
		return (PowerDownEnum)PowerDownData[x, y];
	}

	/// <summary>
	/// A stage counts as a boss stage exactly when Boss is non-null.
	/// </summary>
	public StageType GetStageType()
	{
		if (Boss == null)
		{
			return StageType.Normal;
		}

		return StageType.Boss;
	}

	/// <summary>
	/// TimeBombInitCount is only filled by Init(int), so before that call only TimeBombMinCount
	/// decides.
	/// </summary>
	public bool IsTimeBombStage()
	{
		return TimeBombInitCount > 0 || TimeBombMinCount > 0;
	}

	public bool IsRuneStage()
	{
		return RuneMinCount > 0;
	}

	public bool IsRandomBoxStage()
	{
		return GenRandBoxMinCount > 0 || GenRandBoxInterval > 0;
	}

	public bool IsNutStage()
	{
		return  WindmillMinCount > 0 || WindmillCrateSpace > 0;
	}

	public bool IsFruitStage()
	{
		return GiftMaxInScreen > 0;
	}

	/// <summary>
	/// True when any bear source entry exists, whether or not its list is empty.
	/// </summary>
	public bool IsFishStage()
	{
		return BearSourceMap.Count > 0;
	}

	/// <summary>
	/// Sets every GridData cell to 0 and every PowerDownData cell to None explicitly. It does not
	/// build the layer maps, so Init() is still needed.
	/// </summary>
	public static StageData CreateStageData()
	{
		StageData stageData = new StageData();

		for (int i = 0; i < GameUtil.BlockCountX; i++)
		{
			for (int j = 0; j < GameUtil.BlockCountY; j++)
			{
				stageData.GridData[i, j] = 0;
				stageData.PowerDownData[i, j] = (int)PowerDownEnum.None;
			}
		}

		return stageData;
	}

	/// <summary>
	/// Recounts from scratch the cells with cream hp &gt; 0 and the CreamCreator cells. It reads
	/// CreamMap, so Init() must have run.
	/// </summary>
	public void CalcSelfGrownCount()
	{
		CreamCount = 0;
		MushroomCreatorCount = 0;
		for (int i = 0; i < GameUtil.BlockCountX; i++)
		{
			for (int j = 0; j < GameUtil.BlockCountY; j++)
			{
				if (CreamMap[i, j] > 0)
				{
					CreamCount++;
				}

				PowerDownEnum powerDown = GetPowerDown(i, j);
				if (powerDown == PowerDownEnum.CreamCreator)
				{
					MushroomCreatorCount++;
				}
			}
		}
	}

	/// <summary>
	/// Resets, stores and returns the total. For example, one Stone1 cell plus one MultiColor cell
	/// gives 1 + 3 = 4.
	/// </summary>
	public int CalcStoneCount()
	{
		StoneCount = 0;
		for (int i = 0; i < GameUtil.BlockCountX; i++)
		{
			for (int j = 0; j < GameUtil.BlockCountY; j++)
			{
				 
				PowerDownEnum powerDown = GetPowerDown(i, j);
				if (powerDown >= PowerDownEnum.Stone1 && powerDown <= PowerDownEnum.Stone6)
				{
					// Stone-range power-downs count by their offset from Stone1 plus one, so Stone1
					// adds 1 and the next value adds 2; MultiColor adds a fixed 3.
					StoneCount += (int)powerDown - (int)PowerDownEnum.Stone1 + 1;
				}

				if (powerDown == PowerDownEnum.MultiColor)
				{
					StoneCount += 3;
				}
			}
		}

		return StoneCount;
	}

	/// <summary>
	/// Counts each Flower cell and each cell from Nest1 to Nest6 as one, whatever the nest value.
	/// </summary>
	public int CalcSeedAndNestCount()
	{
		SeedAndNestCount = 0;
		for (int i = 0; i < GameUtil.BlockCountX; i++)
		{
			for (int j = 0; j < GameUtil.BlockCountY; j++)
			{
				 
				PowerDownEnum powerDown = GetPowerDown(i, j);
				if (powerDown == PowerDownEnum.Flower || (powerDown >= PowerDownEnum.Nest1 && powerDown <= PowerDownEnum.Nest6))
				{
					SeedAndNestCount++;
				}
			}
		}
		return SeedAndNestCount;
	}

	public int GetJellyCount()
	{
		return JellyCount;
	}

	/// <summary>
	/// Grows GridData and PowerDownData when loaded data is smaller than the board. Old values are
	/// copied to the same x,y and new cells stay 0; arrays that are already large enough are kept
	/// as they are. It then sums targets, stones, nests, random boxes and time bombs, parses the
	/// boss effect, expands the color weights and counts jelly.
	/// </summary>
	public void Init(int levelnum)
	{
		// config array size
		if (GridData.GetLength(0) < GameUtil.BlockCountX || GridData.GetLength(1) < GameUtil.BlockCountY)
		{
			int[,] nGridData = new int[GameUtil.BlockCountX, GameUtil.BlockCountY];
			for (int y = 0; y < GridData.GetLength(1); y++)
			{
				for (int x = 0; x < GridData.GetLength(0); x++)
				{
					nGridData[x, y] = GridData[x, y];
				}
			}

			GridData = nGridData;
		}

		if (PowerDownData.GetLength(0) < GameUtil.BlockCountX || PowerDownData.GetLength(1) < GameUtil.BlockCountY)
		{
			int[,] nPowerDownData = new int[GameUtil.BlockCountX, GameUtil.BlockCountY];
			for (int y = 0; y < PowerDownData.GetLength(1); y++)
			{
				for (int x = 0; x < PowerDownData.GetLength(0); x++)
				{
					nPowerDownData[x, y] = PowerDownData[x, y];
				}
			}

			PowerDownData = nPowerDownData;
		}

		// GiftTotalCount sums CollectCount over every Fruit collect target.
		for (int i = 0; i < CollectTargets.Count; i++)
		{
			if (CollectTargets[i].BlockColor == TBlockColor.Fruit)
			{
				GiftTotalCount += CollectTargets[i].CollectCount;
			}
		}

		StoneCount = CalcStoneCount();
		SeedAndNestCount = CalcSeedAndNestCount();
		//统计记录关卡中随即方块的数量

		if (StaticBlockMap != null && StaticBlockMap.Count > 0)
		{
			foreach (StageBlock item in StaticBlockMap.Values)
			{
				if (item.Special == TSpecialBlock.RandomBox)
				{
					RandBoxCount += 1;
				}
				if (item.Special == TSpecialBlock.TimeBomb)
				{
					TimeBombInitCount += 1;
				}
			}
		}
		// Boss.Effect is a comma-separated list of ints. For DestoryBlock it reads [count, start,
		// end]. For ChangToPowerDown it reads color, then count, skips index 2, and adds non-None
		// power-downs from indices 3 to 9, so it needs at least ten entries.
		if (Boss != null && !string.IsNullOrEmpty(Boss.Effect))
		{
			string[] efArray = Boss.Effect.Split(',');
            if (Boss.SkillType==BossSkillType.DestoryBlock)
            {
                Boss.ChangeBlockCount = efArray[0].ToInt(); 
                Boss.Start = efArray[1].ToInt();
                Boss.End = efArray[2].ToInt();
            }
            if (Boss.SkillType==BossSkillType.ChangToPowerDown)
            {
                Boss.EffectColor = (TBlockColor)efArray[0].ToInt();
                Boss.ChangeBlockCount = efArray[1].ToInt();

                for (int i = 3; i < 10; i++)
                {
                   var powerDown= (PowerDownEnum)efArray[i].ToInt();

                    if (powerDown != PowerDownEnum.None)
                    {
                      Boss.ChangToPowerDown.Add(powerDown);
                    }
                }
            }
            if (Boss.SkillType==BossSkillType.DestoryBlock)
            {
                Boss.ChangeBlockCount = efArray[0].ToInt();
                Boss.Start = efArray[1].ToInt();
                Boss.End = efArray[2].ToInt();
            }
             // BossHp1 starts equal to BossHp.
             Boss.BossHp1 = Boss.BossHp;
		}

		// i starts at 1, so colors are numbered from 1 and a zero weight adds nothing. For
		// example, [3,0,2] yields three of color 1 and two of color 3.
		for (int i = 1; i <= ColorWeights.Count;i++ )
        {
			for ( int j = 0; j < ColorWeights[i-1];j++)
            {
				ColorWeightValues.Add((TBlockColor)i);
            }
        }

		RefreshJellyCount();
    }

    /// <summary>
    /// Clears IsUse on every source bear, then runs CreateRandomBear with fixed seeds 1 to 10. Each
    /// run clears BearGameList, so the list afterwards holds the seed-10 choice, and any run that
    /// runs out of bears logs an error.
    /// </summary>
    public void CheckFish()
    {
        //重置地图上小熊的状态
        foreach (int i in BearSourceMap.Keys)
        {
            var bears = BearSourceMap[i];
            for (int j = 0; j < bears.Count; j++)
            {
                bears[j].IsUse = false;
            }
        }
        //默认去10种情况
        for (int i = 1; i<11; i++)
        {
            CreateRandomBear(new System.Random(i));
        }
    }

    /// <summary>
    /// Picks BearCount bears for BearGameList. Each time it draws at random among the remaining
    /// bears of the largest BearSize. The first pick is always kept. Later picks are checked
    /// against placed bears and dropped if their rectangles share a cell.
    /// </summary>
    private void CreateRandomBear(System.Random random)
    {
        var fishList = new List<BearData>();
        foreach (int i in BearSourceMap.Keys)
        {
            fishList.AddRange(BearSourceMap[i]);
        }
        fishList= fishList.OrderByDescending(p => p.BearSize).ToList();
        BearGameList.Clear();
        for (int i = 0; i < BearCount; i++)
        {
           
            if (fishList.Count==0)
            {
                UnityEngine.Debug.LogError("请检查小熊的配置!!");
                break;
            }
            //获得所有最大size的Bear
          int maxSize=  fishList.Max(p => p.BearSize);
          List<BearData> maxBearSizeFish = fishList.Where(p => p.BearSize == maxSize).ToList();
        
          //随机取出一只
            var currentFish=maxBearSizeFish[random.Next(0,maxBearSizeFish.Count)];
            if (BearGameList.Count ==0)
            {
                currentFish.IsUse = true;
                BearGameList.Add(currentFish);
                fishList.Remove(currentFish);
            }
            else
            {
                //说明有来源了 只有StartPos和Range的判断
                for(int j = 0; j < BearGameList.Count;j++)
                {
                    var placedFish = BearGameList[j];

                    List<int> placedFishCells = new List<int>();
                    List<int> currentFishCells = new List<int>();
                    // A bear covers Range.x columns starting at StartPos.x and Range.y rows
                    // starting at StartPos.y. For example, StartPos (1,1) with Range (2,3) covers
                    // x 1..2 and y 1..3, which is six cells compared as Position.ToInt values.
                    for (int y = 0; y < placedFish.Range.x; y++)
                    {
                        for (int x = 0; x < placedFish.Range.y; x++)
                        {
                            placedFishCells.Add(Position.ToInt(placedFish.StartPos.x + y, placedFish.StartPos.y + x));
                        }
                    }

                    for (int y = 0; y <currentFish.Range.x; y++)
                    {
                        for (int x = 0; x < currentFish.Range.y; x++)
                        {
                            currentFishCells.Add(Position.ToInt(currentFish.StartPos.x + y, currentFish.StartPos.y + x));
                        }
                    }
                    bool overlaps=false;
                    for (int t = 0; t < currentFishCells.Count; t++)
                    {                     
                        if (placedFishCells.Contains(currentFishCells[t]))
                        {
                            currentFish.IsUse = false;
                            overlaps = true;
                            break;
                        }
                        else
                        {
                            currentFish.IsUse = true;
                        }
                    }
                    //说明已经不能出现位置相同的小熊了
                    if (overlaps)
                    {
                        break;
                    }
                }
                //可以添加一只小熊
                if (currentFish.IsUse)
                {
                    BearGameList.Add(currentFish);
                    fishList.Remove(currentFish);
                }
                else //不能添加了 移除 继续循环
                {
                    fishList.Remove(currentFish);
                    // The i-- with continue means a rejected bear does not use up a slot. The loop
                    // ends when BearCount bears are placed or the candidate list empties.
                    i--;
                    continue;
                }
            }
           }
    }

    /// <summary>
    /// Starts with LevelMap's entry for the level number. When HardScoresMap is non-empty, Easy
    /// tries the key plus "E" and Hard or above tries the key plus "H". ABTest 1 or 2 then appends
    /// "B" or "C" to the key reached so far. Each suffix applies only if that entry exists. For
    /// example, level 12 on Hard with ABTest 1 tries "12H", then "12HB", or "12B" if "12H" was
    /// absent.
    /// </summary>
    private static string GetStageFileName(int levelNum)
	{
		string levelnumKey = levelNum.ToString();
		string filename = CapsConfig.Instance.LevelMap[levelnumKey].fileName;
		if (CapsConfig.Instance.HardScoresMap.Count > 0)
		{
			LevelMapItem item = null;
			if (LocalUser.Current.GetHardLevel() == HardLevel.Easy)
			{
				if (CapsConfig.Instance.LevelMap.TryGetValue(levelNum.ToString() + "E", out item))
				{
					levelnumKey += "E";
					filename = item.fileName;
				}
			}
			else if (LocalUser.Current.GetHardLevel() >= HardLevel.Hard)
			{
				if (CapsConfig.Instance.LevelMap.TryGetValue(levelNum.ToString() + "H", out item))
				{
					levelnumKey += "H";
					filename = item.fileName;
				}
			}
		}

		if (GlobalVars.ABTest == 1)
		{
			LevelMapItem item = null;
			if (CapsConfig.Instance.LevelMap.TryGetValue(levelnumKey + "B", out item))
			{
				levelnumKey += "B";
				filename = item.fileName;
			}
		}
		else if (GlobalVars.ABTest ==2)
		{
			LevelMapItem item = null;
			if (CapsConfig.Instance.LevelMap.TryGetValue(levelnumKey + "C", out item))
			{
				levelnumKey += "C";
				filename = item.fileName;
			}
		}

		return filename;
	}

	/// <summary>
	/// Reads LevelData/&lt;name&gt;.txt from a relative path and returns null if the file is
	/// absent. A leading UTF-8 byte order mark is dropped before decoding.
	/// </summary>
	private static string LoadFileWindowsPlayer(string fileName)
	{
		string content = null;
		string path = "LevelData/" + fileName + ".txt";

		if (File.Exists(path))
		{
			FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
			byte[] bytes = new byte[fileStream.Length];

			fileStream.Read(bytes, 0, bytes.Length);
			fileStream.Close();

			// 去掉EF,BB,BF
			if (bytes.Length >= 3 && bytes[0] == 0xef && bytes[1] == 0xbb && bytes[2] == 0xbf)
			{
				content = System.Text.UTF8Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3);
			}
			else
			{
				content = System.Text.UTF8Encoding.UTF8.GetString(bytes);
			}
		}

		return content;
	}

	/// <summary>
	/// Parses only the CollectTargets array instead of the whole stage. It finds the key, takes the
	/// first '[' after it and the first ']' after that, and deserializes that slice. It returns
	/// null if any of the three is missing.
	/// </summary>
	public static List<CollectData> LoadStageTarget(int levelNum)
	{
		string fileName = GetStageFileName(levelNum);

		string content = null;
		if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer)
		{
			content = LoadFileWindowsPlayer(fileName);
		}

		// Used when the platform is not the Windows player or when the direct file read gave
		// nothing.
		if (string.IsNullOrEmpty(content))
		{
			content = Util.LoadText(fileName);
		}
		
		int index = content.IndexOf("\"CollectTargets\"");
		if (index == -1)
		{
			return null;
		}

		int beginBrk = content.IndexOf("[", index);
		if (beginBrk == -1)
		{
			return null;
		}

		int endBrk = content.IndexOf("]", beginBrk);
		if (endBrk == -1)
		{
			return null;
		}

		content = content.Substring(beginBrk, endBrk - beginBrk + 1);
		return JsonConvert.DeserializeObject<List<CollectData>>(content);
	}

	/// <summary>
	/// On the Windows player it reads the file directly; otherwise, or on failure, it reads through
	/// ConfigOperator. The text is deserialized twice so that Copy shares no objects with the
	/// result. If both fail, it logs an error and returns a fresh StageData with Copy left null.
	/// The parameterless Init() is not called here.
	/// </summary>
	public static StageData LoadStageData(int levelNum)
	{
		string fileName = GetStageFileName(levelNum);

		StageData stageData = null;
		if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer)
		{
			string content = LoadFileWindowsPlayer(fileName);
			if (!string.IsNullOrEmpty(content))
			{
				stageData = JsonConvert.DeserializeObject<StageData>(content);
				stageData.Copy = JsonConvert.DeserializeObject<StageData>(content);
			}
		}

		ConfigOperator config = new ConfigOperator(fileName);
		if (stageData == null)
		{
			stageData = config.ReadAs<StageData>();
			if (stageData != null)
			{
				stageData.Copy = config.ReadAs<StageData>();
			}
		}

		if (stageData == null)
		{
			UnityEngine.Debug.LogError("关卡数据读取错误!");
			stageData = new StageData();
			stageData.Init(levelNum);
			return stageData;
		}

		stageData.Init(levelNum);
		stageData.Copy.Init(levelNum);
        if (stageData.Copy.IsFishStage())
        {
            System.Random random = new System.Random();
            // The seed is drawn from 1 to 10, the same range CheckFish tries.
            stageData.Copy.CreateRandomBear(new System.Random(random.Next(1, 11)));
        }        
		return stageData;
	}

	/// <summary>
	/// Serializes with Json.NET, leaving out [JsonIgnore] fields and using the JsonProperty key
	/// names. It saves under "Level" plus the number rather than a name from GetStageFileName.
	/// </summary>
	public void SaveStageData(int levelNum)
	{
		string data = JsonConvert.SerializeObject(this, Formatting.Indented);
		_config = new ConfigOperator("Level" + levelNum);
		_config.Save(data);

		UnityEngine.Debug.Log("Level " + levelNum + " Saved");
	}

	/// <summary>
	/// Sets the map for dir at the cell and records Up or Left in the cell's pair, adding a new
	/// pair if none exists. Unlike Init(), it does not mark the neighbouring cell's opposite side.
	/// Other directions change only the map, and they add a pair with mask 0 when the cell had
	/// none.
	/// </summary>
	public void AddRope(int x, int y, TDirection dir)
	{
		Position pos = new Position(x, y);
		RopeMap[(int)dir][pos.x, pos.y] = true;

		int index = pos.ToInt();
		bool found = false;
		for (int i = 0; i < Ropes.Count / 2; i++)
		{
			if (index == Ropes[i * 2])
			{
				int dirs = Ropes[i * 2 + 1];
				if (dir == TDirection.EDir_Up)
				{
					dirs |= 1;
				}

				if (dir == TDirection.EDir_Left)
				{
					dirs |= 8;
				}

				Ropes[i * 2 + 1] = dirs;
				found = true;
				break;
			}
		}

		if (!found)
		{
			Ropes.Add(index);
			int dirs = 0;
			if (dir == TDirection.EDir_Up)
			{
				dirs |= 1;
			}

			if (dir == TDirection.EDir_Left)
			{
				dirs |= 8;
			}

			Ropes.Add(dirs);
		}
	}

	/// <summary>
	/// Returns true if the cell had a rope pair. The pair is removed once no direction bits remain.
	/// </summary>
	public bool DelRope(int x, int y, TDirection dir)
	{
		Position pos = new Position(x, y);
		RopeMap[(int)dir][pos.x, pos.y] = false;

		int index = pos.ToInt();
		for (int i = 0; i < Ropes.Count / 2; i++)
		{
			if (index == Ropes[i * 2])
			{
				int dirs = Ropes[i * 2 + 1];
				if (dir == TDirection.EDir_Up)
				{
					dirs &= ~(1);
				}

				if (dir == TDirection.EDir_Left)
				{
					dirs &= ~(8);
				}

				if (dirs == 0)
				{
					// The value is removed before the key so that index i * 2 still points at the
					// key.
					Ropes.RemoveAt(i * 2 + 1);
					Ropes.RemoveAt(i * 2);
				}
				else
				{
					Ropes[i * 2 + 1] = dirs;
				}

				return true;
			}
		}

		return false;
	}

	public void AddBox(Position p, int hp)
	{
		AddLayerData(Box, BoxMap, p, hp);
	}

	public void AddCage(Position p, int hp)
	{
		AddLayerData(Cage, CageMap, p, hp);
	}

	public void AddCream(Position p, int hp)
	{
		AddLayerData(Cream, CreamMap, p, hp);
		// Recounted, so a cell that already had cream is not counted twice.
		CalcSelfGrownCount();
	}

	public void AddDynamicCageIce(Position p, int hp)
	{
		AddLayerData(DynamicCageIce, null, p, hp);
	}

	public void DelSpecialLayers(Position p)
	{
		DelLayerData(Box, BoxMap, p);
		DelLayerData(Cage, CageMap, p);
		DelLayerData(Cream, CreamMap, p);
		DelLayerData(DynamicCageIce, null, p);

		CalcSelfGrownCount();
	}

	/// <summary>
	/// The map is optional, since DynamicCageIce has none. An existing pair for the cell has its
	/// value replaced; otherwise a new pair is appended.
	/// </summary>
	private void AddLayerData(List<int> list, int[,] map, Position p, int value)
	{
		if (map != null)
		{
			map[p.x, p.y] = value;
		}

		int index = p.ToInt();
		for (int i = 0; i < list.Count / 2; i++)
		{
			if (index == list[i * 2])
			{
				list[i * 2 + 1] = value;
				return;
			}
		}

		list.Add(index);
		list.Add(value);
	}

	/// <summary>
	/// Zeroes the map cell and removes the cell's pair if present; a missing pair is ignored.
	/// </summary>
	private void DelLayerData(List<int> list, int[,] map, Position p)
	{
		if (map != null)
		{
			map[p.x, p.y] = 0;
		}

		int index = p.ToInt();
		for (int i = 0; i < list.Count / 2; i++)
		{
			if (index == list[i * 2])
			{
				list.RemoveAt(i * 2 + 1);
				list.RemoveAt(i * 2);
				return;
			}
		}
	}

	/// <summary>
	/// True if the cell has a box, cage or cream with a value above zero; the maps from Init() must
	/// exist.
	/// </summary>
	public bool IsLocked(int x, int y)
	{
		return BoxMap[x, y] > 0 || CageMap[x, y] > 0 || CreamMap[x, y] > 0;
	}

	/// <summary>
	/// Returns false for a cell with no flags, any power-down other than None (stricter than
	/// CheckDropAble, which also accepts Start), a rope on side dir, cream or a box. Cages do not
	/// block. RopeMap is only read when the Ropes list is non-empty and checkRopes is set.
	/// </summary>
	public bool CheckPosCanDropDown(int x, int y, bool checkRopes = true, TDirection dir = TDirection.EDir_Up)
	{
		if (GridData[x, y] == 0)
		{
			return false;
		}

		if (PowerDownData[x, y] != (int)PowerDownEnum.None)
		{
			return false;
		}

		if (Ropes.Count > 0 && checkRopes)
		{
			if (RopeMap[(int)dir][x, y])
			{
				return false;
			}
		}

		if (CreamMap[x, y] > 0)
		{
			return false;
		}

		if (BoxMap[x, y] > 0)
		{
			return false;
		}

		return true;
	}
}
