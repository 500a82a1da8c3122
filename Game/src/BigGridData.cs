/// <summary>
/// Layout of one multi-cell map grid item, built from the listed collision cells.
/// </summary>
public class BigGridData
{
    //点数据
	public Position[]	PositionArray;			//BigGrid的组成碰撞块
    public int          ID;
    public int          Strenth;				//每个点的Strenth哇
    public string       SpriteName;				//绘制贴图名哇
    public Position     SpriteSize;				//绘制贴图大小，xy一样大 
    public Position     SpriteOffset;           //绘制贴图左上角偏移，xy偏移
    public int          GenObj;					//在每个点上附加的特殊物件配置名哇
    public int          GenType;				//附加特殊物件的时间算法
    public string       EditImg;                //地编贴图
}
