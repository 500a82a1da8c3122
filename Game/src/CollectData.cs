/*
 * Serialised collect goal; State and UICount are runtime-only and not serialised.
 */
using Newtonsoft.Json;
public class CollectData {
	public TBlockColor BlockColor;
	public int CollectCount;
	public int CollectIndex;
	public int Power;

	[JsonIgnore]
	public CollectState State;
	[JsonIgnore]
	public int UICount;

	public CollectData() { }
}
