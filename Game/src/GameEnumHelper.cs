/// <summary>
/// A lazily created singleton that builds string forms of three enumerations once, so that lookups
/// return prebuilt strings instead of calling ToString each time. Animation states keep their enum
/// names, block colors are stored in lowercase, and bomb indices 0 to 6 map to "bomb0" through
/// "bomb6". Each array is indexed by the cast enum value or the integer given, and sized from the
/// Max or MaxCount member, so a value at or beyond that bound throws instead of returning null.
/// </summary>
public class GameEnumHelper
{
    private static GameEnumHelper instance;

    string[] m_blockAnimStateStrs = new string[(int)BlockAnimState.Max];
    string[] m_blockColorsStrs = new string[(int)TBlockColor.MaxCount];


    string[] m_bombStrs = new string[7];

    private GameEnumHelper()
    {
        for (BlockAnimState blockAnimState = BlockAnimState.None; blockAnimState < BlockAnimState.Max; blockAnimState++)
        {
            m_blockAnimStateStrs[(int)blockAnimState] = blockAnimState.ToString();
        }

        for (TBlockColor color = TBlockColor.None; color < TBlockColor.MaxCount; color++)
        {
            m_blockColorsStrs[(int)color] = color.ToString().ToLower();
        }

        for (int i = 0; i < m_bombStrs.Length; i++)
        {
            m_bombStrs[i] = "bomb" + i;
        }
    }

    public static GameEnumHelper Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameEnumHelper();
            }
            return instance;
        }
    }

    public string GetBlockAnimStateStr(BlockAnimState state)
    {
        return m_blockAnimStateStrs[(int)state];
    }
    public string GetBlockColorStr(TBlockColor color)
    {
        return m_blockColorsStrs[(int)color];
    }
    public string GetBombStr(int index)
    {
        return m_bombStrs[index];
    }
}
