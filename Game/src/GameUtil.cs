/*
 * Static helpers for the puzzle board. They check grid bounds, walk cells in eight directions,
 * decide whether a stage is finished or needs a tutorial, set up multi-color blocks in the playing
 * stage data, manage background music, tint particle trees, convert UI positions to screen space
 * and destroy Unity objects through ref parameters. BlockCountX and BlockCountY are shared mutable
 * statics: the bounds checks and the multi-color grid scan both read them, so they must match the
 * current stage grid before those helpers are called.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameUtil
{

    /// <summary>
    /// Values start at 1, and Max is an alias of Hat rather than a count of members.
    /// </summary>
    public enum TRandboxType
    {
        Normal = 1,
        Bomb1,
        Bomb2,
        Bomb3,
        Bomb4,

        EatAColor, // 6

        Stone1, // 7
        Stone2, // 8
        Stone3, // 9
        Stone4, // 10
        Stone5, // 11
        Stone6, // 12

        Nut1, // 13
        Nut2,
        Nut3,
        Nut4,
        Nut5,
        Nut6,

        Cage1,
        Cage2,
        TimeBomb,
        Flower,
        Mushroom,
        Chocolate1,
        Chocolate2,
        Hat,

        Max = Hat,
    }
    public static readonly int TotalColorCount = 6;
    public static int BlockCountX = 20;
    public static int BlockCountY = 20;
    public static float BlockWidth;
    public static float BlockHeight;
    public static Action GameFinishCallBack;

    /// <summary>
    /// This is a subset of TRandboxType: Stone5, Stone6, Nut3 through Nut6 and Hat are not listed.
    /// </summary>
    public static TRandboxType[] AvailableRandBoxType = new TRandboxType[]{
            TRandboxType.Normal,
            TRandboxType.Bomb1,
            TRandboxType.Bomb2,
            TRandboxType.Bomb3,
            TRandboxType.Bomb4,
            TRandboxType.EatAColor,
            TRandboxType.Stone1,
            TRandboxType.Stone2,
            TRandboxType.Stone3,
            TRandboxType.Stone4,
            TRandboxType.Nut1,
            TRandboxType.Nut2,
            TRandboxType.Cage1,
            TRandboxType.Cage2,
            TRandboxType.TimeBomb,
            TRandboxType.Flower,
            TRandboxType.Mushroom,
            TRandboxType.Chocolate1,
            TRandboxType.Chocolate2,
    };

    /// <summary>
    /// Rune blocks map to the enum value 34 past their own color, random item boxes count as no
    /// color, and every other block collects as its own color.
    /// </summary>
    public static TBlockColor FindCollectColor(CapBlock block)
    {
        if (block.special == TSpecialBlock.Rune)
        {
            return block.color + 34;
        }
        else if (block.special == TSpecialBlock.RandomItemBox)
        {
            return TBlockColor.None;
        }

        return block.color;
    }

    /// <summary>
    /// Bounds are half-open: 0 &lt;= x &lt; BlockCountX and 0 &lt;= y &lt; BlockCountY.
    /// </summary>
    public static bool CheckPosAvailable(Position p)
    {
        if (p.x < 0 || p.x >= BlockCountX || p.y < 0 || p.y >= BlockCountY)
        {
            return false;
        }
        return true;
    }

    public static bool CheckPosAvailable(int x, int y)
    {
        if (x < 0 || x >= BlockCountX || y < 0 || y >= BlockCountY)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// JumpStageNow forces a finish before any stage data is read. Stage types other than Boss and
    /// Normal never count as finished here.
    /// </summary>
    public static bool IsStageFinish()
    {
        if (GlobalVars.JumpStageNow)
        {
            return true;
        }

        switch (GameLogic.Singleton.PlayingStageData.GetStageType())
        {
            case StageType.Boss:
                // The boss counts as beaten either once BossHp1 drops below zero or once its state
                // is Dead.
                if (GameLogic.Singleton.PlayingStageData.Boss.BossHp1 < 0)
                {
                    return true;
                }
                return GameLogic.Singleton.PlayingStageData.Boss.State == BossState.Dead;
            case StageType.Normal:
                // A normal stage with no configured targets never finishes through this check.
                // Otherwise, each playing target is compared with the configured target at the
                // same index, and any shortfall means the stage is not done.
                if (GlobalVars.CurStageData.CollectTargets.Count == 0)
                {
                    return false;
                }
                for (int i = 0; i < GameLogic.Singleton.PlayingStageData.CollectTargets.Count; i++)
                {
                    if (GameLogic.Singleton.PlayingStageData.CollectTargets[i].CollectCount
                        < GlobalVars.CurStageData.CollectTargets[i].CollectCount)
                    {
                        return false;
                    }
                }
                return true;
        }

        return false;
    }

    /// <summary>
    /// Moves one cell per recursive call, with y growing downward, since Up decrements y. For
    /// example, (3,3) going EDir_UpRight for 2 steps gives (4,2) and then (5,1). A step of 0
    /// returns pos unchanged, a negative step still moves one cell, and the result is not
    /// bounds-checked.
    /// </summary>
    public static Position GoTo(Position pos, TDirection direction, int step)
    {
        if (step == 0)
        {
            return pos;
        }

        int x = pos.x;
        int y = pos.y;
        Position next = new Position();
        switch (direction)
        {
            case TDirection.EDir_Up:
                y--;
                break;
            case TDirection.EDir_Right:
                x++;
                break;
            case TDirection.EDir_Left:
                x--;
                break;
            case TDirection.EDir_Down:
                y++;
                break;
            case TDirection.EDir_LeftUp:
                x--;
                y--;
                break;
            case TDirection.EDir_UpRight:
                x++;
                y--;
                break;
            case TDirection.EDir_DownRight:
                x++;
                y++;
                break;
            case TDirection.EDir_LeftDown:
                x--;
                y++;
                break;
        }
        next.x = x;
        next.y = y;
        if (step - 1 > 0)
        {
            return GoTo(next, direction, step - 1);
        }
        return next;
    }

    /// <summary>
    /// The checks run in order: no active tutorial, then challenge mode, then developer mode, which
    /// follows UseFTUE alone. Past those, a tutorial is needed only while StageFTUEFinished is
    /// below the current stage number.
    /// </summary>
    public static bool CheckNeedFTUE()
    {
        if (FtueManager.Instance.CurrentFtue == null)
        {
            return false;
        }

        if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge)
        {
            return false;
        }

        if (GlobalVars.DeveloperMode)
        {
            if (GlobalVars.UseFTUE)
            {
                return true;
            }
            return false;
        }

        if (LocalUser.Current.StageFTUEFinished >= GlobalVars.CurStageNum)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Scans the whole BlockCountX by BlockCountY grid, and for each MultiColor power-down cell it
    /// creates a multi block unless one is already fixed there.
    /// </summary>
    public static void InitMultiColor()
    {
        StageData stageData = GameLogic.Singleton.PlayingStageData;
        int[,] powerDownData = stageData.PowerDownData;
        int multiColor = PowerDownEnum.MultiColor.ToInt();
        for (int i = 0; i < BlockCountX; i++)
        {
            for (int j = 0; j < BlockCountY; j++)
            {
                if (powerDownData[i, j] == multiColor)
                {
                    if (stageData.FixedMultiBlock == null || stageData.FixedMultiBlock[i, j] == null)
                    {
                        InitMultiBlock(i, j);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates FixedMultiBlock on first use, then builds up to three distinct colors and overwrites
    /// any entry already at (x,y).
    /// </summary>
    public static void InitMultiBlock(int x, int y)
    {
        StageData stageData = GameLogic.Singleton.PlayingStageData;
        if (stageData.FixedMultiBlock == null)
        {
            stageData.FixedMultiBlock = new StageBlockMulti[BlockCountX, BlockCountY];
        }
        StageBlockMulti multiBlock = new StageBlockMulti();
        HashSet<TBlockColor> colors = new HashSet<TBlockColor>();
        // Up to 15 random draws are made; duplicates are skipped, so fewer than three colors can
        // come out of this loop.
        for (int i = 0; colors.Count < 3 && i < 15; i++)
        {
            TBlockColor color = GameLogic.Singleton.GetRandomColor();
            if (!colors.Contains(color))
            {
                colors.Add(color);
            }
        }
        // Any shortfall is filled in a fixed order: from Block1 upward to TotalColorCount when
        // there are no color weights, and otherwise from ColorWeightValues in list order. Even so,
        // the result can hold fewer than three colors if too few distinct ones are available.
        if (stageData.ColorWeights.Count == 0)
        {
            for (TBlockColor color = TBlockColor.Block1; (int)color <= TotalColorCount && colors.Count < 3; color++)
            {
                if (!colors.Contains(color))
                {
                    colors.Add(color);
                }
            }
        }
        else
        {
            for (int i = 0; i < stageData.ColorWeightValues.Count && colors.Count < 3; i++)
            {
                if (!colors.Contains(stageData.ColorWeightValues[i]))
                {
                    colors.Add(stageData.ColorWeightValues[i]);
                }
            }
        }

        multiBlock.colors = new List<TBlockColor>();
        foreach (TBlockColor color in colors)
        {
            multiBlock.colors.Add(color);
        }

        stageData.FixedMultiBlock[x, y] = multiBlock;
    }

    /// <summary>
    /// Challenge mode uses the "ChallengeGame" track and every other flow uses "match". The music
    /// is started only if it is enabled and the current track's id differs, so calling this again
    /// does not restart a track that is already playing. With no current music the name is empty,
    /// so playback starts.
    /// </summary>
    public static void PlayMusic()
    {
        AudioObject music = AudioController.GetCurrentMusic();
        string musicName = string.Empty;
        if (music != null)
        {
            musicName = music.audioID;
        }
        if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge)
        {
            if (GlobalVars.UseMusic && !"ChallengeGame".Equals(musicName))
            {
                Util.PlayMusic("ChallengeGame");
            }
        }
        else
        {
            if (GlobalVars.UseMusic && !"match".Equals(musicName))
            {
                Util.PlayMusic("match");
            }
        }
    }

    /// <summary>
    /// For values 0 to 3 this pairs 0 with 2 and 1 with 3; any larger value also lands in 0 to 3.
    /// </summary>
    public static TDirection GetOtherDirection(TDirection dir)
    {
        return (TDirection)(((int)dir + 2) % 4);
    }

    /// <summary>
    /// Three colors use fixed sprite names, and every other color uses its enum name as the sprite
    /// name.
    /// </summary>
    public static string GetCollectIconSpriteName(TBlockColor color)
    {
        if (color == TBlockColor.Fruit)
        {
            return "Fruit1";
        }
        if (color == TBlockColor.Stone1)
        {
            return "Stone1HP1";
        }
        if (color == TBlockColor.SelfGrow)
        {
            return "Cream1";
        }
        return color.ToString();
    }

    /// <summary>
    /// The color code is read as RGBA hex by NGUIMath.HexToColor. Colors other than Block1 to
    /// Block6 keep code 0.
    /// </summary>
    public static void SetParticleColor(Transform trans, TBlockColor color)
    {
        uint colorCode = 0;
        if (color == TBlockColor.Block1)
        {
            colorCode = 0xf00e00ff;
        }
        else if (color == TBlockColor.Block2)
        {
            colorCode = 0x009bf1ff;
        }
        else if (color == TBlockColor.Block3)
        {
            colorCode = 0x35e600ff;
        }
        else if (color == TBlockColor.Block4)
        {
            colorCode = 0xfee600ff;
        }
        else if (color == TBlockColor.Block5)
        {
            colorCode = 0xeb00f7ff;
        }
        else if (color == TBlockColor.Block6)
        {
            colorCode = 0xf99300ff;
        }
        Color c = NGUIMath.HexToColor(colorCode);

        _SetParticleColor(trans, c);
    }

    /// <summary>
    /// Walks the whole transform hierarchy depth-first. Writing startColor through the MainModule
    /// copy still changes the particle system, because Unity's module structs write through to
    /// their system.
    /// </summary>
    private static void _SetParticleColor(Transform trans, Color c)
    {
        ParticleSystem ps = trans.gameObject.GetComponent<ParticleSystem>();
        if (ps != null)
        {
            ParticleSystem.MainModule module = ps.main;
            module.startColor = c;
        }
        for (int i = 0; i < trans.childCount; i++)
        {
            _SetParticleColor(trans.GetChild(i), c);
        }
    }

    /// <summary>
    /// The check is symmetric: the exchange is allowed when either block is EatAColor and the other
    /// reports that it accepts an EatAColor exchange.
    /// </summary>
    public static bool CanSpecialExchange(CapBlock b1, CapBlock b2)
    {
        if ((b1.color == TBlockColor.EatAColor && b2.IsEatAColorExchange())
            || (b2.color == TBlockColor.EatAColor && b1.IsEatAColorExchange()))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns (0,0) when the transform is missing or no UI camera is current; otherwise the given
    /// camera is used, not UICamera.currentCamera.
    /// </summary>
    public static Vector2 GetUIObjectScreenPos(Transform uiObjTrans, Camera camera)
    {
        if (uiObjTrans == null || UICamera.currentCamera == null)
        {
            return new Vector2(0, 0);
        }
        return GetUIObjectScreenPos(uiObjTrans.position, camera);
    }

    /// <summary>
    /// The iPhoneX path removes the camera viewport's pixel offset and scales into logical Width by
    /// Height units, then shifts y down by Height and truncates it. A point on the viewport's top
    /// edge gives y = 0 and one on its bottom edge gives y = -Height.
    /// </summary>
    public static Vector2 GetUIObjectScreenPos(Vector3 position, Camera camera)
    {
        if (CastleApplication.Singleton.isIphoneX)
        {
            Vector3 screenPos = camera.WorldToScreenPoint(position);
            Rect rect = CastleApplication.Singleton.cameraRect;
            float x = screenPos.x - Screen.width * rect.x;
            x = x * CastleApplication.Singleton.Width / (Screen.width * rect.width);
            float y = screenPos.y - Screen.height * rect.y;
            y = y * CastleApplication.Singleton.Height / (Screen.height * rect.height);
            y = (int)(y - CastleApplication.Singleton.Height);
            return new Vector2(x, y);
        }
        return UIToolkits.GetUIObjectScreenPos(position, camera);
    }

    /// <summary>
    /// Rows are spaced 100 depth units apart: row 0 gives 100 and row 3 gives 400.
    /// </summary>
    public static int GetBaseDepth(int y)
    {
        return (y + 1) * 100;
    }

    /// <summary>
    /// Each DestroyIf overload destroys the whole GameObject that owns the component and sets the
    /// caller's variable to null; a null argument does nothing.
    /// </summary>
    public static void DestroyIf(ref NumberDrawer obj)
    {
        if (obj != null)
        {
            UnityEngine.Object.Destroy(obj.gameObject);
            obj = null;
        }
    }
    public static void DestroyIf(ref BlockSpecial obj)
    {
        if (obj != null)
        {
            UnityEngine.Object.Destroy(obj.gameObject);
            obj = null;
        }
    }

    public static void DestroyIf(ref UISprite obj)
    {
        if (obj != null)
        {
            UnityEngine.Object.Destroy(obj.gameObject);
            obj = null;
        }
    }

    public static void DestroyIf(ref Transform obj)
    {
        if (obj != null)
        {
            UnityEngine.Object.Destroy(obj.gameObject);
            obj = null;
        }
    }

    /// <summary>
    /// The larger axis difference decides the direction, and ties go to the vertical axis. For
    /// example, (5,4) from (3,3) has dX 2 and dY 1, so the result is Right. A zero offset gives Up.
    /// </summary>
    public static TDirection GetDirByPosition(int x, int y, Position beginPos)
    {
        float dX = x - beginPos.x;
        float dY = y - beginPos.y;
        TDirection dir;
        if (Mathf.Abs(dX) > Mathf.Abs(dY))
        {
            if (dX > 0)
            {
                dir = TDirection.EDir_Right;
            }
            else
            {
                dir = TDirection.EDir_Left;
            }
        }
        else
        {
            if (dY > 0)
            {
                dir = TDirection.EDir_Down;
            }
            else
            {
                dir = TDirection.EDir_Up;
            }
        }
        return dir;
    }
}
