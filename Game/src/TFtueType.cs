// Kinds of stage tutorial; during an objective tutorial the pause menu stays closed (UIGameMenu).
public enum TFtueType
{
    EFtueTypeNone,
    EFtueTypeObjective,
}
