using System.Collections.Generic;

/// <summary>
/// Per-level pools and counters: eaten pieces counted toward the collect targets, reusable portal
/// shadows, and sounds deferred to the next frame.
/// </summary>
public class GamePool
{
    public static GamePool Instance;

    private List<ShadowBird> m_freeShadows = new List<ShadowBird>();
    private List<string> m_sounds = new List<string>();

    public GamePool()
    {
        Instance = this;
    }

    /// <summary>
    /// Counts one eaten piece of this colour toward the first target still collecting it.
    /// </summary>
    public void AddEatBlock(TBlockColor color)
    {
        List<CollectData> targets = GameLogic.Singleton.PlayingStageData.CollectTargets;
        for (int i = 0; i < targets.Count; i++)
        {
            if (targets[i].BlockColor == color && targets[i].State == CollectState.Collecting)
            {
                targets[i].CollectCount++;
                if (targets[i].CollectCount >= GlobalVars.CurStageData.CollectTargets[i].CollectCount)
                {
                    targets[i].State = CollectState.Collected;
                }
                return;
            }
        }
    }

    public ShadowBird GetFreeShadowObj()
    {
        if (m_freeShadows.Count == 0)
        {
            // Shadows are copies of the board's cap template.
            return new ShadowBird(GameLogic.Singleton.capInstance.gameObject);
        }
        ShadowBird shadow = m_freeShadows[m_freeShadows.Count - 1];
        m_freeShadows.RemoveAt(m_freeShadows.Count - 1);
        return shadow;
    }

    public void AddFreeShadowObj(ShadowBird shadow)
    {
        m_freeShadows.Add(shadow);
    }

    /// <summary>
    /// A sound asked for several times in one frame plays once.
    /// </summary>
    public void PlaySoundNextFrame(string name)
    {
        if (!m_sounds.Contains(name))
        {
            m_sounds.Add(name);
        }
    }

    /// <summary>
    /// Called once a frame by the level: plays the sounds queued during the last frame.
    /// </summary>
    public void Update()
    {
        for (int i = 0; i < m_sounds.Count; i++)
        {
            Util.PlaySound(m_sounds[i]);
        }
        m_sounds.Clear();
    }
}
