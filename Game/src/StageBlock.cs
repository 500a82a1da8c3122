/// <summary>
/// Serialisable snapshot of a block's special, colour, hit points, cage ice and sand.
/// </summary>
public class StageBlock {
	public TSpecialBlock Special;
	public TBlockColor BlockColor;
	public int Hp;
	public TCageIce CageIce;
	public TSand Sand;

	public StageBlock() { }	

	public StageBlock(CapBlock block) {
		Special = block.special;
		BlockColor = block.color;
		Hp = block.Hp;
		CageIce = block.cageIce;
		Sand = block.sand;
	}
}
