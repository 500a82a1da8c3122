/*
 * Language picker: each button switches Localization.language and GameEnviroment.CurLanguage to
 * one language and then runs a shared reload, unless that language is already active. OnShow
 * places the mark on the child named after the current language plus "Btn", so button names must
 * match the language strings exactly. The reload stores the choice and reinitialises the tutorial
 * data and the heart display. It then closes the popup, destroys invisible windows other than
 * UICloudConnect, tears down the game UI if a game is running, and reloads all localized text.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIChangeLanguage : UIWindow 
{
	private Transform m_mark;

	public override void OnCreate()
	{
		base.OnCreate();
		m_mark = GetChildComponent<Transform>("Mark");
		AddChildComponentMouseClick("CloseBtn", OnBackKey);
		AddChildComponentMouseClick("EnglishBtn", OnEnglishBtn);
		AddChildComponentMouseClick("RussianBtn", OnRussianBtn);
		AddChildComponentMouseClick("SpanishBtn", OnSpanishBtn);
		AddChildComponentMouseClick("ChineseBtn", OnChineseBtn);
		AddChildComponentMouseClick("FrenchBtn", OnFrenchBtn);
		AddChildComponentMouseClick("GermanBtn", OnGermanBtn);
		AddChildComponentMouseClick("ChineseTraditionalBtn", OnChineseTraditionalBtn);
		AddChildComponentMouseClick("JapaneseBtn", OnJapaneseBtn);
		AddChildComponentMouseClick("KoreanBtn", OnKoreanBtn);
		AddChildComponentMouseClick("PortugueseBtn", OnPortugueseBtn);
	}

	public override void OnShow()
	{
		base.OnShow();
		// For example, "ChineseTraditional" resolves to the ChineseTraditionalBtn child.
		var cur = GetChildComponent<Transform>(Localization.language + "Btn");
		m_mark.localPosition = cur.localPosition;
	}

	private void OnEnglishBtn()
	{
		// Choosing the active language returns early, which skips the whole reload in
		// OnChangeLanguage.
		if (Localization.language == "English")
		{
			return;
		}
		Localization.language = "English";
        GameEnviroment.Instance.CurLanguage = Language.English;
		OnChangeLanguage();
	}

	private void OnRussianBtn()
	{
		if (Localization.language == "Russian")
		{
			return;
		}
		Localization.language = "Russian";
        GameEnviroment.Instance.CurLanguage = Language.Russian;
		OnChangeLanguage();
	}

	private void OnSpanishBtn()
	{
		if (Localization.language == "Spanish")
		{
			return;
		}
		Localization.language = "Spanish";
        GameEnviroment.Instance.CurLanguage = Language.Spanish;
		OnChangeLanguage();
	}

	private void OnChineseBtn()
	{
		if (Localization.language == "Chinese")
		{
			return;
		}
		Localization.language = "Chinese";
        GameEnviroment.Instance.CurLanguage = Language.Chinese;
		OnChangeLanguage();
	}

	private void OnFrenchBtn()
	{
		if (Localization.language == "French")
		{
			return;
		}
		Localization.language = "French";
        GameEnviroment.Instance.CurLanguage = Language.French;
		OnChangeLanguage();
	}

	private void OnGermanBtn()
	{
		if (Localization.language == "German")
		{
			return;
		}
		Localization.language = "German";
        GameEnviroment.Instance.CurLanguage = Language.German;
		OnChangeLanguage();
	}

	private void OnChineseTraditionalBtn()
	{
		if (Localization.language == "ChineseTraditional")
		{
			return;
		}
		Localization.language = "ChineseTraditional";
        GameEnviroment.Instance.CurLanguage = Language.ChineseTraditional;
		OnChangeLanguage();
	}

	private void OnJapaneseBtn()
	{
		if (Localization.language == "Japanese")
		{
			return;
		}
		Localization.language = "Japanese";
        GameEnviroment.Instance.CurLanguage = Language.Japanese;
		OnChangeLanguage();
	}

	private void OnKoreanBtn()
	{
		if (Localization.language == "Korean")
		{
			return;
		}
		Localization.language = "Korean";
        GameEnviroment.Instance.CurLanguage = Language.Korean;
		OnChangeLanguage();
	}
	private void OnPortugueseBtn()
	{
		if (Localization.language == "Portuguese")
		{
			return;
		}
		Localization.language = "Portuguese";
        GameEnviroment.Instance.CurLanguage = Language.Portuguese;
		OnChangeLanguage();
	}

	private void OnChangeLanguage()
	{
		// Persists the choice under "MultiLanguageConfig" so it survives a restart.
		DB.SetString("MultiLanguageConfig", Localization.language);
        GameEnviroment.Instance.LanguageStr = string.Empty;
        // SetNeedReload comes before InitFtue so the tutorial data is rebuilt rather than reused.
        FtueManager.SetNeedReload();
        FtueManager.Instance.InitFtue();
		HudManager.Instance.RefreshHeart();
		LoginState.Instance.ClosePopUpWindow();
        // UICloudConnect subscribes to login-state changes in its OnCreate and is kept out of the
        // destroy pass.
        HashSet<string> exclude = new HashSet<string>();
        exclude.Add("UICloudConnect");
        UIWindowManager.Singleton.DestroyInvisibleWindow(exclude);
        // GameLogic.Singleton is null outside a running game, so the game UI teardown only happens
        // there.
        if (GameLogic.Singleton != null)
        {
            GameLogic.Singleton.OnDestroyGameUI(); 
        }
        // Runs last, after windows have been destroyed, so only surviving text components are
        // reloaded.
        LocalizeText.ReloadAll();
	}

}
