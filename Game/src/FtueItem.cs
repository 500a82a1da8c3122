// One tutorial hint: shown when the window WindowName opens (Phase MsgBox_Open) or closes (MsgBox_Close).
public class FtueItem
{
    public string WindowName;
    public FtueType Phase;
    public string Dialog;
}
