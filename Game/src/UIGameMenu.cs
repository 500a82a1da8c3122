/*
 * Runs the in-game pause menu as a slide-out panel. It plays one legacy Animation clip forwards to
 * open the panel and backwards to close it, and pauses or resumes the game and blurs the play area
 * alongside. m_open tracks which way the panel faces, and every close path clears it through
 * _CloseMenu. The music and sound buttons flip the global audio flags, save them through DB and
 * repaint their sprites. The exit button works only while a stage with a step limit is being
 * played: it toggles the menu and then pops up the quit dialog.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class UIGameMenu : UIWindow
{
	UIButton m_musicBtn;
	UIButton m_soundBtn;
	UIButton m_closeBtn;
	Animation m_openAnim;
	/// <summary>
	/// True while the panel is open. It is flipped at the end of OnPauseBtn, so the branches above
	/// that read the state from before the click.
	/// </summary>
	bool m_open;

	public UIGameMenu ()
	{
	}

	public override UIWindowManager.Anchor GetDefaultAnchor ()
	{
		return UIWindowManager.Anchor.Right;
	}

	public override void OnCreate ()
	{
		base.OnCreate ();

		m_openAnim = GetChildComponent<Animation> ("OpenAnim");
		m_musicBtn = GetChildComponent<UIButton> ("MusicBtn");
		m_soundBtn = GetChildComponent<UIButton> ("SoundBtn");
		m_closeBtn = GetChildComponent<UIButton> ("CloseBtn");

		AddChildComponentMouseClick ("PauseBtn", OnPauseBtn);
		AddChildComponentMouseClick ("CloseBtn", OnCloseBtn);
		AddChildComponentMouseClick ("MusicBtn", OnMusicBtn);
		AddChildComponentMouseClick ("SoundBtn", OnSoundBtn);
		AddChildComponentMouseClick ("ExitBtn", OnExitBtn);
	}
	public override void OnShow ()
	{
		base.OnShow ();
		// Sampling the clip at time 0 and then stopping it snaps the panel to its closed pose
		// without playing, which matches m_open being reset to false.
		m_openAnim ["GameMenuAnim"].time = 0f;
		m_openAnim.Sample ();
		m_openAnim.Stop ();
		m_open = false;

		RefreshButtons ();

		// The close button is active only while the panel is open, and _CloseMenu hides it again.
		m_closeBtn.gameObject.SetActive (false);
	}
	void RefreshButtons ()
	{
		if (GlobalVars.UseMusic) {
			m_musicBtn.normalSprite = "MusicOn";
		} else {
			m_musicBtn.normalSprite = "MusicOff";
		}

		if (GlobalVars.UseSFX) {
			m_soundBtn.normalSprite = "SoundOn";
		} else {
			m_soundBtn.normalSprite = "SoundOff";
		}


	}
	void OnPauseBtn ()
	{
		// Pause clicks are ignored while any popup window is up.
		if (GameState.Instance.GetPopUpWindow () != null)
			return;
		
		Util.PlaySound ("Button");

		// In a non-challenge flow with a tutorial running on a stage past the last finished
		// tutorial stage, pausing is blocked. In normal mode it is blocked only while the current
		// tutorial step is an objective step; in other modes it is always blocked.
		if (GlobalVars.CurAppFlow != TAppFlow.GameMode_Challenge && FtueManager.Instance != null && FtueManager.Instance.HasFtue () &&
			LocalUser.Current.StageFTUEFinished < GlobalVars.CurStageNum) {
			// 在遊玩中
			if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal) {
				// 一般關卡，第一次玩
				if (FtueManager.Instance.CurrentFtue.ftueType == TFtueType.EFtueTypeObjective)
					return;
			} else {
				return;
			}

		}

		if (!m_open) {
			GameLogic.Singleton.PauseGame (); 
			var anim = m_openAnim ["GameMenuAnim"];
			anim.speed = 1;
			anim.time = 0;
			m_openAnim.Play ();
			CameraEffectManager.Singleton.BlurGameArea (true, false, true);
			m_closeBtn.gameObject.SetActive (true);
			UIStageWin.ShowAds ("pause");
		} else {
			GameLogic.Singleton.ResumeGame ();
			_CloseMenu ();
		}
		m_open = !m_open;
	}

	public override void OnBackKey ()
	{
		if (m_open) {
			GameLogic.Singleton.ResumeGame ();
			_CloseMenu ();
			m_open = false;
		} else {
			GameState.Instance.PopUpWindow (UIWindowManager.Singleton.GetUIWindow<UIQuitGame> ());
		}

	}

	/// <summary>
	/// Unlike OnBackKey, this closes the panel without resuming the game.
	/// </summary>
	public void CloseMenu ()
	{
		if (m_open) {
			_CloseMenu ();
			m_open = false;
		}
	}

	void _CloseMenu ()
	{
		var anim = m_openAnim ["GameMenuAnim"];
		// A speed of -1 with time set to the clip length plays the opening clip backwards from its
		// end, so no second clip is needed.
		anim.speed = -1;
		anim.time = anim.length;
		m_openAnim.Play ();
		CameraEffectManager.Singleton.BlurGameArea (false, false, false);
		m_closeBtn.gameObject.SetActive(false);
	}

	void OnCloseBtn ()
	{
		
		Util.PlaySound ("Button");
		if (m_open) {
			// Goes through OnPauseBtn so the game resumes and m_open flips in one place. The popup
			// and tutorial checks there can still make this click do nothing.
			OnPauseBtn ();
		}

	}

	void OnMusicBtn ()
	{
		Util.PlaySound ("Button");
		GlobalVars.UseMusic = !GlobalVars.UseMusic;
		if (GlobalVars.UseMusic) {
			GameUtil.PlayMusic ();
		} else {
			AudioController.StopMusic ();
		}
		// Saved as 1 for on and 0 for off.
		DB.SetInt ("Music", GlobalVars.UseMusic ? 1 : 0);
		RefreshButtons ();
	}
	void OnSoundBtn ()
	{
		Util.PlaySound ("Button");
		GlobalVars.UseSFX = !GlobalVars.UseSFX;
		RefreshButtons ();
		DB.SetInt ("SFX",GlobalVars.UseSFX ? 1 : 0);

	}
	void OnExitBtn ()
	{
		
		if (!CheckCanExit ())
			return;
		
		// From closed, this pauses and opens the panel; from open, it resumes and closes it.
		// Either way the quit popup follows.
		OnPauseBtn ();

		GameState.Instance.PopUpWindow (UIWindowManager.Singleton.GetUIWindow<UIQuitGame> ());
	}

	bool CheckCanExit ()
	{
		TGameFlow curFlow = GameLogic.Singleton.GetGameFlow ();
		int stepLimit = GameLogic.Singleton.PlayingStageData.StepLimit;

		// For example, a stage whose StepLimit is 0 returns false, so the exit button does
		// nothing.
		return curFlow == TGameFlow.EGameState_Playing && stepLimit != 0;
	}
}
