// The level editor window; only its current edit mode is read (BlockAreaEditLayer).
public class UIStageEditor : UIWindow
{
    public static GameEditState EditState;
}
