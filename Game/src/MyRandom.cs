/// <summary>
/// The level's own random sequence: a linear congruential generator, so one seed always gives the
/// same board.
/// </summary>
public class MyRandom
{
    private uint m_state;

    public MyRandom(int seed)
    {
        m_state = (uint)seed;
    }

    /// <summary>
    /// A value from 0 to 32767.
    /// </summary>
    public int Next()
    {
        m_state = m_state * 1103515245u + 12345u;
        return (int)((m_state >> 16) & 0x7fff);
    }
}
