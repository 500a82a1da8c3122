using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using easy;

public class UIMockADS : UIWindow {

    /// <summary>
    /// Takes an ad id and does nothing with it, so no reward or callback follows.
    /// </summary>
    public void MockADS(string id) {

    }

}
