/*
 * Dark overlay with a caption. When the fade-in tween finishes, the localized content text and the
 * decoration appear; setting show to false clears them and fades back out.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace FsmUI
{
  [AddComponentMenu("Game/UI/ScreenDark")]
  public class ScreenDark : FsmUI
  {
    public string content;
    public float darkTime = 3f;
    private UILabel labelContent;
    private TweenAlpha tweenDark;
    private Transform line;

    /// <summary>
    /// Reading show always returns false, and assigning true does nothing.
    /// </summary>
    public bool show
    {
      get
      {
        return false;
      }
      set
      {
        if (value)
          return;
        this.Hide();
      }
    }

    protected override void Init()
    {
      this.labelContent = UI_Extensions.FindChild<UILabel>(this.transform, "Content");
      this.labelContent.text = string.Empty;
      this.tweenDark = UI_Extensions.FindChild<TweenAlpha>(this.transform, "DarkBG");
      this.tweenDark.ResetToBeginning();
      this.line = this.transform.FindChild("Decoration");
      this.line.gameObject.SetActive(false);
      // ShowText is bound to the tween's finish event. Hide clears this binding before reversing,
      // so the reverse fade does not bring the text back.
      EventDelegate.Set(this.tweenDark.onFinished, new EventDelegate.Callback(this.ShowText));
    }

    private void ShowText()
    {
      this.labelContent.text = Localization.Get(this.content);
      this.line.gameObject.SetActive(true);
    }

    private void Hide()
    {
      this.tweenDark.onFinished.Clear();
      this.line.gameObject.SetActive(false);
      this.labelContent.text = string.Empty;
      this.tweenDark.PlayReverse();
    }
  }
}
