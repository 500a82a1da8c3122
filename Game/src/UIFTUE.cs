/*
 * FTUEData holds the settings for one step: dialog text, head image, a picture and its position
 * (default 9), from and to Positions, highlight flags and positions, a game object to point to and
 * a window to wait for. In UIFTUE as written, ShowFTUE returns true, LoadFtueDataFile and both
 * CheckMove methods return false, and the remaining methods do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class FTUEData
{
	public string headImage;
	public string FTUEName;
	public string dialog;
	public string pic;
	public int picturePos = 9;
	public Position from;
	public Position to;
	public bool bHighLightBackground;
	public bool bHighLightBlock;
	public int hightLightUI;
	public List<Position> highLightPosList;
	public int dialogPos;
	public string pointToGameObject;
	public string waitForWindow;	
}

public class UIFTUE : UIWindow
{
    public bool LoadFtueDataFile(string fileName)
    {
        return false;
    }

    public void HideHighLight()
    {

    }

    public void ResetFTUEStep()
    {

    }

    public bool ShowFTUE(int step)
    {
        return true;
    }

    public bool CheckMoveTo(Position to)
    {
        return false;
    }

    public bool CheckMoveFrom(Position from)
    {
        return false;
    }

    public void EndFTUEStep()
    {

    }
}
