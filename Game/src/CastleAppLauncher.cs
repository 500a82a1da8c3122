/*
 * Copies build and analytics settings into the plugin environment, picks the UI language, then
 * creates the game's application object.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class CastleAppLauncher : BaseAppLauncher
{
  protected override BaseApplication CreateApp()
  {
    GameEnviroment.Instance.clientVersionNumber = BuildVersion.clientVersionNumber;
    GameEnviromentPlugin.EnableGA = GameEnviroment.Instance.EnableGA;
    GameEnviromentPlugin.GA_GameKey = GameEnviroment.Instance.GA_GameKey;
    GameEnviromentPlugin.GA_SecretKey = GameEnviroment.Instance.GA_SecretKey;
    GameEnviromentPlugin.GAVersion = BuildVersion.GAVersion;
    // A saved language choice wins. Otherwise the system language is used, with simplified Chinese
    // mapped to the name Chinese.
    string languageName = DB.GetString("MultiLanguageConfig");
    if (string.IsNullOrEmpty(languageName))
    {
      if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
      {
        languageName = "Chinese";
      }
      else
      {
        languageName = Application.systemLanguage.ToString();
      }
    }
    // Supported names are every Language value from Chinese through Turkish except Thailand. Any
    // other name, such as an unlisted system language, falls back to English.
    HashSet<string> supportedLanguages = new HashSet<string>();
    for (Language language = Language.Chinese; language <= Language.Turkish; language++)
    {
      if (!(language == Language.Thailand))
      {
        supportedLanguages.Add(language.ToString());
      }
    }
    if (supportedLanguages.Contains(languageName))
    {
      Localization.language = languageName;
      Debug.Log("set systemLanguge " + languageName);
    }
    else
    {
      Localization.language = "English";
      Debug.Log("systemLanguge not support, set " + Localization.language);
    }
    return new CastleApplication();
  }
}
