/*
 * Holds game-wide tuning values as static fields and fills most of them from a ConfigOperator in
 * Init, so Init must run before any reader touches the array fields, which stay null until then.
 * Scalars are read directly by key. List values are split into rows on '|' and cells on ','. Init
 * also writes several values into CapsConfig and GameUtil statics rather than keeping them here.
 * Starting positions and mission progress are hard-coded in Init, not read from the config.
 */
using UnityEngine;
using System;
using System.Globalization;

public class CustomConfig {

    /// <summary>
    /// Init overwrites CreateBlockInterval and BirdScale from the config. DragFailedAnimTime and
    /// AutoMoveDuration are not read by Init, so they keep these initial values.
    /// </summary>
    public static float CreateBlockInterval = 0.23f;
    public static float DragFailedAnimTime = 0.58f;
    public static float AutoMoveDuration = 0.4f;

    public static float BirdScale =1;
    public static int Add5StepStageNum;
    public static int Add5StepTime;
    public static int OpenQuitGameSecondConfirmStage;




    public static readonly string EatEffect = "EatEffectColor";
    public static readonly string EatEffectExploded = "EatEffectBlack";





    /// <summary>
    /// Each row comes from one '|' segment of the config value and is parsed by
    /// CapsConfig.ParseStringToIntArray in LoadIntArray2.
    /// </summary>
    public static int[][] BombEnergy;
    public static int[][] BombEnergyPlus;
    public static int[] BombEnergyExtraPlus;



    public static Vector3 GameAreaOffset;
    public static Vector2[] MainRoleInitPosition;
    public static Vector2 MainRoleInitPositionOutSide;
    public static Vector2[] CatInitPosition;
    public static int MainRoleInsideMission = 4;


    public static int[] CatMissionProgress;
    public static float DefaultStoryCameraZoom = 0.7f;
    public static float[][] BombEffectParam;




    public static string AdjustToken = "YOUR_ADJUST_APP_TOKEN";


    public static int MilkShootCount = 3;
    public static int LevelPassBaseGold = 20;
    public static GameRewards[] ChapterRewards;
    public static GameRewards[] MemoryRewards;

    public static int[] CommentStage;


    public static int WatchVideoCoin;

    /// <summary>
    /// Each GetXxxValue call is by key on the passed config. The bomb, reward and comment arrays
    /// are rebuilt on every call, so a second Init replaces them entirely.
    /// </summary>
    public static void Init( ConfigOperator config) {

        ConfigOperator configOpr = new ConfigOperator("ActivityMissionConfig");
        configOpr.Read();
        

        CreateBlockInterval = config.GetFloatValue("CreateBlockInterval");
        BirdScale = config.GetFloatValue("BirdScale");
        Add5StepStageNum = config.GetIntValue("Add5StepStageNum");
        Add5StepTime = config.GetIntValue("Add5StepTime");

        OpenQuitGameSecondConfirmStage = config.GetIntValue("OpenQuitGameSecondConfirmStage");
        CapsConfig.Instance.VipReduceGetHeartTime = config.GetIntValue("VipReduceGetHeartTime");
        CapsConfig.BombEffectInterval = config.GetFloatValue("BombEffectInterval");
        BombEnergy = LoadIntArray2(config, "BombEnergy");
        BombEnergyPlus = LoadIntArray2(config, "BombEnergyPlus");
        BombEnergyExtraPlus = CapsConfig.LoadConfigArray(config, "BombEnergyExtraPlus");
        ChapterRewards = LoadRewards(config, "ChapterRewards");
        MemoryRewards = LoadRewards(config, "MemoryRewards");
        CommentStage = CapsConfig.LoadConfigArray(config, "CommentStage");
        WatchVideoCoin = config.GetIntValue("WatchVideoCoin");

        GameUtil.BlockWidth = config.GetFloatValue("BlockWidth");
        GameUtil.BlockHeight = config.GetFloatValue("BlockHeight");

        // The CapsConfig array is replaced only when the value is non-empty; otherwise it keeps
        // whatever it held before. For example, "1.5,2" gives {1.5f, 2f}.
        string mapAreaEndPosZValue = config.GetStringValue("MapAreaEndPosZ");
        if (!string.IsNullOrEmpty(mapAreaEndPosZValue)) {
            string[] mapAreaEndPosZ = mapAreaEndPosZValue.Split(',');
            CapsConfig.MapAreaEndPoszArray = new float[mapAreaEndPosZ.Length];
            for (int i = 0; i < CapsConfig.MapAreaEndPoszArray.Length; i++) {
                // The config's numbers use dot decimals whatever the device's culture.
                CapsConfig.MapAreaEndPoszArray[i] = Convert.ToSingle(mapAreaEndPosZ[i], CultureInfo.InvariantCulture);
            }
        }

        // These positions are fixed here whatever the config says. Both arrays get exactly three
        // entries, and MainRoleInitPosition[1] and [2] are equal.
        GameAreaOffset = new Vector3(25f, 0, 0);
        MainRoleInitPosition = new Vector2[3];
        MainRoleInitPosition[0] = new Vector2(1, 24); // 初始化mainrole的值
        MainRoleInitPosition[1] = new Vector2(5, 8);
        MainRoleInitPosition[2] = new Vector2(5, 8);
        CatInitPosition = new Vector2[3];
        CatInitPosition[0] = new Vector2(-3, 3); // 初始化猫 的位置值
        CatInitPosition[1] = new Vector2(-1, 25);
        CatInitPosition[2] = new Vector2(-3, 8);



        MainRoleInitPositionOutSide = new Vector2(0, 36);
        CatMissionProgress = new int[] { 2, 4 };


        // Rows may differ in length: "0.1,0.2|0.3" gives [[0.1, 0.2], [0.3]]. A trailing '|'
        // yields an empty row whose single empty cell makes float.Parse throw a FormatException.
        string data = config.GetStringValue("BombEffectParam");
        string[] rows = data.Split('|');
        BombEffectParam = new float[rows.Length][];
        for (int i = 0; i < rows.Length; i++) {
            string[] cells = rows[i].Split(',');
            BombEffectParam[i] = new float[cells.Length];
            for (int j = 0; j < cells.Length; j++) {
                BombEffectParam[i][j] = float.Parse(cells[j], CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// Returns one GameRewards per '|' segment, in order, each built by
    /// CapsConfig.TranslateStrToRewards. "a|b" gives a two-element array.
    /// </summary>
    private static GameRewards[] LoadRewards(ConfigOperator config, string key) {
        string[] entries = config.GetStringValue(key).Split('|');

        GameRewards[] rewards = new GameRewards[entries.Length];
        for (int i = 0; i < entries.Length; ++i) {
            rewards[i] = CapsConfig.TranslateStrToRewards(entries[i]);

        }
        return rewards;
    }

    /// <summary>
    /// Splits on '|' and hands each row to CapsConfig.ParseStringToIntArray, so the outer length is
    /// the row count and each inner length depends on that parser.
    /// </summary>
    private static int[][] LoadIntArray2(ConfigOperator config, string key) {
        string data = config.GetStringValue(key);
        string[] rows = data.Split('|');
        int[][] values = new int[rows.Length][];
        for (int i = 0; i < rows.Length; ++i) {
            values[i] = CapsConfig.ParseStringToIntArray(rows[i]);
        }
        return values;

    }

    /// <summary>
    /// Has an empty body, so calling it changes no state.
    /// </summary>
    public static void InitVersionCode() {
    }
}
