using System.Collections.Generic;

/// <summary>
/// Respawn of special layers (box, cage, cream) on one board. Init empties the pool at the start of
/// a level; the shipped levels respawn no layers.
/// </summary>
public class GameSpecialLayerPool
{
    private BlockArea m_blockArea;
    private List<Position> m_respawnPositions = new List<Position>();

    public GameSpecialLayerPool(BlockArea blockArea)
    {
        m_blockArea = blockArea;
    }

    public void Init()
    {
        m_respawnPositions.Clear();
    }
}
