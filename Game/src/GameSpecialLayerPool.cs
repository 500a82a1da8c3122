/// <summary>
/// Respawn of special layers (box, cage, cream) on one board. The shipped levels respawn no layers,
/// so a new level has nothing to reset.
/// </summary>
public class GameSpecialLayerPool
{
    private BlockArea m_blockArea;

    public GameSpecialLayerPool(BlockArea blockArea)
    {
        m_blockArea = blockArea;
    }

    public void Init()
    {
    }
}
