/*
 * Create builds a MapUI, whose constructor stores it in the static Instance. ShowMapStory does
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapUI {

    public static MapUI Instance;

    protected MapUI() {
        Instance = this;
    }

    public static MapUI Create() {


        return new MapUI();
    }

    public void ShowMapStory() {
    }


}
