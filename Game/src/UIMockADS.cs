/*
 * UIMockADS is a UIWindow whose MockADS method ignores its id and does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMockADS : UIWindow {

    public void MockADS(string id) {

    }

}
