/*
 * Serialisable holder for an ordered list of block colours.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class StageBlockMulti {
	public List<TBlockColor> colors = new List<TBlockColor>();
	
	public StageBlockMulti() {}
}
