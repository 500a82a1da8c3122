/*
 * Serialised bear that covers a rectangle of grid cells; IsUse and IsCollect are runtime flags
 * left out of JSON.
 */
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
public class BearData{
	public Position Range;
	public Position StartPos;
	public int BearSize;

	[JsonIgnore]
	public bool IsUse;

	public List<int> LeftUpsideBlock;
	
	[JsonIgnore]
	public bool IsCollect = false;
 	public BearData() { 
		LeftUpsideBlock = new List<int>();
	}
	
	public void Refresh(){
		LeftUpsideBlock.Clear();
		StageData sd = GameLogic.Singleton.PlayingStageData;
		// Scans the Range-sized rectangle whose top-left corner is StartPos, recording every cell
		// still under ice, cream or a lock. For example, start (2,3) with range (2,2) checks cells
		// (2..3, 3..4).
		for (int i=StartPos.x;i<=StartPos.x+Range.x-1;i++){
			for (int j=StartPos.y;j<=StartPos.y+Range.y-1;j++){
				if(sd.CheckGridFlag(i,j,GridFlag.Ice) ||
				   sd.CheckGridFlag(i,j,GridFlag.IceDouble) ||
				   sd.CreamMap[i,j]>0 ||
				   (sd.PowerDownData[i,j]>=(int)PowerDownEnum.Lock1 && sd.PowerDownData[i,j]<=(int)PowerDownEnum.Lock6)){
					LeftUpsideBlock.Add(Position.ToInt(i,j));
				}
			}
		}
	}
}
