/*
 * Abstract contract for the level state: subclasses supply the quit, end, retry and map-return
 * flows, while Instance and GameArea are plain settable slots that this class never assigns
 * itself.
 */
using UnityEngine;

// The level screen: the board root and the level's pop-ups.
public abstract class GameState : State
{
    public static GameState Instance { get; set; }

    public GameObject GameArea { get; set; }

    protected bool m_bGameLogicStarted;

    public abstract void PopUpQuitGameUI(bool confirm = true);

    protected abstract void QuitChallenge(bool submitData = true);

    public abstract void QuitGame();

    public abstract void PopUpGameEndUI();

    public abstract void PopUpGameEndSpecialUI();

    public abstract void PopUpRetryUI(bool bShowReduceHeart);

    public abstract void PopUpChallengeStageUI(bool refresh = true);

    public abstract void PopUpGetItemUI();

    public abstract void BackToMap();
}
