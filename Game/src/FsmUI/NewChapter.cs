/*
 * Chapter transition screen. It fades a dark overlay in, shows the text two seconds later, then
 * reverses the fade after one more second.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace FsmUI
{
  [AddComponentMenu("Game/UI/NewChapter")]
  public class NewChapter : FsmUI
  {
    public int chapter;

    protected override void Init()
    {
      TweenAlpha dark = UI_Extensions.FindChild<TweenAlpha>(this.transform, "Dark");
      UILabel content = UI_Extensions.FindChild<UILabel>(this.transform, "Content");
      content.gameObject.SetActive(false);
      dark.ResetToBeginning();
      // With the experimental effect on, the text stays hidden and the sun effect prefab is
      // spawned as the fade reverses.
      Timer.AddDelayFunc(2f, (System.Action) (() =>
      {
        if (!CastleEnviroment.Instance.ExperimentalEffect)
          content.gameObject.SetActive(true);
        Timer.AddDelayFunc(1f, (System.Action) (() =>
        {
          dark.PlayReverse();
          if (!CastleEnviroment.Instance.ExperimentalEffect)
            return;
          content.gameObject.SetActive(false);
          Object.Instantiate<GameObject>(Resources.Load<GameObject>("Map/Experimental/SunEffect"));
        }));
      }));
      // The forward fade starts at once; the delayed callbacks above only run later.
      dark.PlayForward();
    }
  }
}
