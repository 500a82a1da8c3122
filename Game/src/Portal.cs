/*
 * Serialised link between two positions; the copy constructor copies only from, to and flag.
 */
using Newtonsoft.Json;
public class Portal {
	public Position from;
	public Position to;
	public int flag;

	[JsonIgnore]
	public bool bStoped;

	[JsonIgnore]
	public bool bProcessed;

	public Portal() {
		from.MakeItUnAvailable ();
		to.MakeItUnAvailable ();
		bProcessed = false;
	}

	public Portal(Portal p) {
		from = p.from;
		to = p.to;
		flag = p.flag;
	}
}
