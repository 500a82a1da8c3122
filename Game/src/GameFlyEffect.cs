/*
 * Single shared instance that spawns FishEffect copies. OnCreate finds a hidden template and a
 * pool under the FlyPanel that sits beside the game area. Each play clones the template into the
 * pool, sets its sprite, start position, target and callbacks, and then activates it so its Start
 * runs with those values. Clear destroys every effect in the pool.
 */
using System;
using UnityEngine;


public class GameFlyEffect
{
    private GameObject m_fishObj;
    private Transform m_fishEffectPool;
    public static GameFlyEffect Instance;
    public GameFlyEffect()
    {
        if (Instance == null)
        {
            Instance = this;
            OnCreate();
        }
        else
        {
            // A second construction throws, so use CheckInit to create the instance only once.
            throw new Exception("重复的实例");
        }
    }

    public bool Waitting { get; set; }

    public static void CheckInit()
    {
        if (Instance == null)
        {
            new GameFlyEffect();
        }
    }
    public void OnCreate()
    {
        Transform flyPanel = GameState.Instance.GameArea.transform.parent.FindChild("FlyPanel");
        m_fishObj = flyPanel.FindChild("FishEffect").gameObject;
        // The template stays inactive, so its clones start inactive and wait for the setup below.
        m_fishObj.gameObject.SetActive(false);
        m_fishEffectPool = flyPanel.FindChild("FishEffectPool");
    }

    public void Update()
    {
    }


    public void PlayFishOrGiftEffect(UISprite orginSprite, Vector3 posfrom, Transform destTrans, Camera camera, System.Action flyEndCallback = null, System.Action beforeFlyCallback = null)
    {
        GameObject obj = GameObject.Instantiate(m_fishObj);
        FishEffect flyEffect = obj.GetComponent<FishEffect>();

        
        flyEffect.transform.parent = m_fishEffectPool;
        flyEffect.transform.localScale = m_fishObj.transform.localScale;
        flyEffect.transform.localPosition = posfrom;
        flyEffect.SetSprite(orginSprite);
        flyEffect.destTrans = destTrans;
        flyEffect.camera = camera;
        flyEffect.OnFlyEnd = flyEndCallback;
        flyEffect.OnBeforeFly = beforeFlyCallback;
        // Activation comes last because FishEffect reads destTrans and camera in its Start.
        flyEffect.gameObject.SetActive(true);
    }

    public void Clear()
    {
        // An effect destroyed here mid-flight resets FishEffect.flyEffectWait in its OnDestroy.
        NGUITools.DestroyChildren(m_fishEffectPool);
    }
}
