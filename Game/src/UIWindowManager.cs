/*
 * Windows are kept in one list and matched by exact type, so GetUIWindow returns the first window
 * of type T or makes one hidden at its default anchor and camera. Every creation path goes through
 * Add, which chooses the anchor set and camera from onGameCamera and then has the window load its
 * prefab. Anchors are looked up by name when the singleton is built, so the NGUI roots must be in
 * the scene by then. Loops over the list run on a copy, so windows can be added or destroyed
 * during them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Makes, keeps, ticks and destroys the windows; owns the anchors they hang under.
public class UIWindowManager : SingletonClass<UIWindowManager>
{
    public enum Anchor
    {
        Center,
        Top,
        Bottom,
        Left,
        Right,
    }

    // "NGUIRootUI/<Anchor>Anchor" (UI camera) and "NGUIRootGameArea/<Anchor>Anchor" (game camera), by Anchor.
    public GameObject[] UIAnchorObject;
    public GameObject[] GameAnchorObject;

    private readonly List<UIWindow> m_windows = new List<UIWindow>();

    public UIWindowManager()
    {
        // The enum's names index both arrays, so an array index equals (int)Anchor; e.g. Top is 1
        // and is found at "NGUIRootUI/TopAnchor".
        string[] names = Enum.GetNames(typeof(Anchor));
        UIAnchorObject = new GameObject[names.Length];
        GameAnchorObject = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            UIAnchorObject[i] = GameObject.Find("NGUIRootUI/" + names[i] + "Anchor");
            GameAnchorObject[i] = GameObject.Find("NGUIRootGameArea/" + names[i] + "Anchor");
        }
    }

    public T GetUIWindow<T>() where T : UIWindow, new()
    {
        T window = GetUIWindowIfExist<T>();
        if (window == null)
        {
            window = CreateWindow<T>();
        }
        return window;
    }

    public T GetUIWindowIfExist<T>() where T : UIWindow, new()
    {
        // A window whose type is a subclass of T does not match, and when several share a type the
        // earliest added wins.
        return m_windows.Find(w => w.GetType() == typeof(T)) as T;
    }

    public bool IsVisible<T>() where T : UIWindow, new()
    {
        T window = GetUIWindowIfExist<T>();
        return window != null && window.Visible;
    }

    public T CreateWindow<T>() where T : UIWindow, new()
    {
        T window = new T();
        Add(window, window.GetDefaultAnchor(), window.GetDefaultCamera() == UIWindow.WindowCamera.GameCamera, true);
        return window;
    }

    public T CreateWindow<T>(string prefab, Anchor anchor, bool onGameCamera, bool hide) where T : UIWindow, new()
    {
        T window = new T();
        window.prefabName = prefab;
        Add(window, anchor, onGameCamera, hide);
        return window;
    }

    public UIWindow CreateWindow(string prefab, Anchor anchor, bool onGameCamera, bool hide)
    {
        UIWindow window = new UIWindow(prefab);
        Add(window, anchor, onGameCamera, hide);
        return window;
    }

    public void DestroyWindow(UIWindow window)
    {
        // Only the scene object is destroyed; a later GetUIWindow builds a new instance and reruns
        // OnCreate.
        m_windows.Remove(window);
        UnityEngine.Object.Destroy(window.mUIObject);
    }

    // Destroys every hidden window except those whose prefab is kept; they are made again when next asked for.
    public void DestroyInvisibleWindow(HashSet<string> keepPrefabNames)
    {
        // The copy lets DestroyWindow remove entries from m_windows during the loop.
        foreach (UIWindow window in m_windows.ToArray())
        {
            if (!window.Visible && !keepPrefabNames.Contains(window.prefabName))
            {
                DestroyWindow(window);
            }
        }
    }

    // Once a frame from the application: OnUpdate of every shown window.
    public void Update()
    {
        foreach (UIWindow window in m_windows.ToArray())
        {
            if (window.Visible)
            {
                window.OnUpdate();
            }
        }
    }

    private void Add(UIWindow window, Anchor anchor, bool onGameCamera, bool hide)
    {
        GameObject[] anchors = onGameCamera ? GameAnchorObject : UIAnchorObject;
        GameObject camera = onGameCamera ? GlobalVars.cameraGame : GlobalVars.cameraUI;
        // The window joins the list before Create, so it can already be found from its own
        // OnCreate.
        m_windows.Add(window);
        window.Create(anchors[(int)anchor].transform, camera.GetComponent<Camera>());
        // With hide set, the window stays as Create left it: inactive and in the Hide state.
        if (!hide)
        {
            window.ShowWindow();
        }
    }
}
