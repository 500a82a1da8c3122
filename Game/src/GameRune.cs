/// <summary>
/// Rune-block logic of one level. The shipped levels have no runes, so it only keeps its board.
/// </summary>
public class GameRune
{
    private BlockArea m_blockArea;

    public GameRune(BlockArea blockArea)
    {
        m_blockArea = blockArea;
    }
}
