/*
 * Six named integer constants, 0 through 5, used as depth layer indices.
 */
using UnityEngine;

class GameBGDepth
{
	public const int GridBG = 0;
    public const int Cat = 1;
    public const int Tranporter = 2;
	public const int TranporterGrid = 3;
    public const int Ice = 4;
	public const int GridFlash = 5;
}
