/*
 * Runs the game's flying sprite and particle effects. The game-camera and UI-camera templates, the
 * two cameras and the preset maps are all set up by OnCreate, which the constructor calls, so they
 * exist before any Add method runs. Each Add method fills a FlyEffectData record, mostly around an
 * object taken from GameObjectPool, and appends it to m_effectList. Update, which outside code has
 * to call every frame because this class is not a component, moves each record according to its
 * effectCase. It queues finished records into dataToRemoveList, and the next Update hands them to
 * RemoveData, which resets tweeners, returns objects to the pool and runs any pending callback.
 * Stand-alone bursts from AddPartile go through m_delayStartParticles and m_particleMap: Update
 * starts them and FixedUpdate hands them back to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FlyEffectManager
{
    /// <summary>
    /// Assigned only inside the constructor, and nothing shown here sets it back to null, so once
    /// the first instance exists every later CheckInit call does nothing.
    /// </summary>
    public static FlyEffectManager Singleton { get; private set; }
    /// <summary>
    /// Creates this manager together with EffectAnimationManager on first use.
    /// </summary>
    public static void CheckInit()
    {
        // The new instances are not stored here, because the FlyEffectManager constructor stores
        // itself in Singleton. EffectAnimationManager is created at the same moment, so both are
        // set up together by the first call.
        if (Singleton == null)
        {
            new FlyEffectManager();
            new EffectAnimationManager();
        }
    }
    /// <summary>
    /// Template flyer parented inside flyPanel, which belongs to the game anchor. OnCreate hides
    /// it, and GetFreeFlyEffect clones it through the pool for game-camera sprites and for every
    /// particle record's parent.
    /// </summary>
    GameObject m_flyImgOnGameCamera;
    /// <summary>
    /// Template flyer inside overlayWindow, which belongs to the UI anchor. It is hidden in
    /// OnCreate and cloned for the UI-camera sprite cases in GetFreeFlyEffect.
    /// </summary>
    GameObject m_flyImgOnUICamera;
    /// <summary>
    /// Set in OnCreate. AddTweenerAnim uses it to convert an attach transform to a screen position,
    /// and posFrom back to a world position, for the game-element sprite cases.
    /// </summary>
    Camera m_gameCamera;
    Camera m_uiCamera;
    /// <summary>
    /// Active flyer records. Update walks this list every frame, and RemoveData is the only method
    /// shown that removes from it.
    /// </summary>
    List<FlyEffectData> m_effectList = new List<FlyEffectData>();
    /// <summary>
    /// Preset holder instantiated from Resources. It is not parented anywhere. OnCreate reads every
    /// FlyEffectAnimationParameter and TweenAttchmentParameter under it.
    /// </summary>
    GameObject m_curveManager;
    /// <summary>
    /// Keyed by lowercase curveName and filled once in OnCreate. GetFlyEffectParameters reads it
    /// and falls back to the "default" key when a name is missing.
    /// </summary>
    Dictionary<string, FlyEffectAnimationParameter> m_animCurveMaps = new Dictionary<string, FlyEffectAnimationParameter>();
    /// <summary>
    /// Keyed by lowercase attachName and filled once in OnCreate. GetTweenerAttachmentParameter
    /// reads it and throws when a name is missing.
    /// </summary>
    Dictionary<string, TweenAttchmentParameter> m_attchmentAnimMaps = new Dictionary<string, TweenAttchmentParameter>();
    public bool NeedWaitFlyingToCheckStageFinish;
    /// <summary>
    /// Created in OnCreate under UIWindowManager's UI anchor; it holds the UI-camera template.
    /// </summary>
    public GameObject overlayWindow;
    /// <summary>
    /// Created in OnCreate under the game anchor; it holds the game-camera template that every
    /// particle flyer is reparented beneath.
    /// </summary>
    public GameObject flyPanel;
    /// <summary>
    /// Started burst particles, grouped by resource name. AddPartileWithScale creates each key the
    /// first time a name is used, and the key is never removed, so the lists stay in place for
    /// later bursts with the same name.
    /// </summary>
    Dictionary<string, List<DelayParticle>> m_particleMap = new Dictionary<string, List<DelayParticle>>();
    /// <summary>
    /// Bursts waiting for their game-time start. They are not in m_particleMap yet, so FixedUpdate
    /// cannot reclaim them before they play.
    /// </summary>
    List<DelayParticle> m_delayStartParticles = new List<DelayParticle>();
    /// <summary>
    /// System time of the last FixedUpdate sweep. It starts at 0, so the first sweep runs once more
    /// than 3 seconds of system time have passed since startup.
    /// </summary>
    float lastRemoveTime = 0;

    /// <summary>
    /// Only one instance may exist; creating a second throws. Use CheckInit to create it lazily.
    /// </summary>
    public FlyEffectManager()
    {
        if (Singleton == null)
        {
            Singleton = this;
            // Singleton is assigned before OnCreate runs, so anything reached from OnCreate can
            // already reach this instance through Singleton.
            OnCreate();
        }
        else
        {
            // A second construction throws a plain Exception with no message. CheckInit avoids
            // this by constructing only while Singleton is null.
            throw new Exception();
        }
    }

    /// <summary>
    /// Records queued in dataToRemoveList still count here until the next Update removes them.
    /// Burst particles from AddPartile are not included.
    /// </summary>
    public int GetFlyingEffectCount()
    {
        return m_effectList.Count;
    }

    public void ReleasePartilePool()
    {
    }

    public void AddParticleToFreeList(string name, ParticleSystem par)
    {
        // The name is not used; the particle's GameObject goes straight back to GameObjectPool.
        GameObjectPool.Instance.FreeToPool(par.gameObject);
    }

    /// <summary>
    /// Despite its name, this preloads count copies into the pool, and it is skipped in low-memory
    /// mode.
    /// </summary>
    public void AddParticleToFreeList(string name, Transform trans, int count, bool resetScale = false)
    {
        if (GlobalVars.LowMemMode)
        {
            return;
        }
        // The "Effects/" prefix builds the same pool key that GetAPartile uses, so copies
        // preloaded here are the ones GetAPartile hands out later. NoRelease keeps them cached.
        GameObjectPool.Instance.PreLoadResource("Effects/" + name, trans, count, GameObjectPool.CacheLevel.NoRelease);
    }

    /// <summary>
    /// Returns a pooled particle that is inactive and parented to trans. On the first instance of a
    /// resource, children are stopped and their size and speed are scaled by Factor3D once, so
    /// later pooled copies are not scaled again.
    /// </summary>
    public ParticleSystem GetAPartile(string name, Transform trans)
    {
        GameObject go = null;
        ParticleSystem particle = null;
        var isFirstInstance = false;
        // The pool is asked whether the resource is cached before instantiating, because after
        // InstantiateResource it would always report the resource as cached.
        if (!GameObjectPool.Instance.IsCacheResource("Effects/" + name))
        {
            isFirstInstance = true;
        }
        // NoRelease matches the preload level, so burst resources stay cached for the rest of the
        // session.
        go = GameObjectPool.Instance.InstantiateResource("Effects/" + name, GameObjectPool.CacheLevel.NoRelease);
        go.transform.parent = trans;
        particle = go.GetComponent<ParticleSystem>();
        // Unity's GetComponentsInChildren includes the root object, so the root ParticleSystem is
        // stopped and scaled along with its children.
        var childParticles = go.GetComponentsInChildren<ParticleSystem>();
        if (isFirstInstance)
        {
            foreach (var item in childParticles)
            {
                item.Stop();
                item.startSize *= BaseApplication.BaseSingleton.Factor3D;
                item.startSpeed *= BaseApplication.BaseSingleton.Factor3D;
            }
        }
        // The particle is returned inactive, so each caller decides when it becomes visible and
        // plays.
        go.SetActive(false);
        return particle;
    }

    /// <summary>
    /// Bursts made through this overload use layer 1 by default, which places them at z -200 in
    /// AddPartileWithScale.
    /// </summary>
    public ParticleSystem AddPartile(string name, string audio, int x, int y, Transform trans, float delay = 0, int layer = 1)
    {
        // 580 * Factor3D is the default burst scale. With Factor3D 0.01, for example, that is 5.8
        // on x and y.
        Vector3 partileScale = new Vector3(580 * BaseApplication.BaseSingleton.Factor3D, 580 * BaseApplication.BaseSingleton.Factor3D, 1);
        return AddPartileWithScale(name, audio, x, y, trans, delay, layer, partileScale);
    }

    public ParticleSystem AddPartileWithScale(string name, string audio, int x, int y, Transform trans, float delay, int layer, Vector3 scale)
    {
        // A null or empty name returns null before anything is taken from the pool.
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        var par = GetAPartile(name, trans);
        if (par == null)
        {
            return null;
        }
        // Emission is switched back on because the attractor and tween paths switch emission off
        // before a particle goes back to the pool, and a reused copy would otherwise emit nothing.
        var partileEmission = par.emission;
        partileEmission.enabled = true;
        par.gameObject.SetActive(true);
        // Bursts on layer 0 sit at z -150 and all others at -200. Position y is negated, so
        // callers pass y growing downward.
        float z = -200;
        if (layer == 0)
        {
            z = -150;
        }
        par.transform.localPosition = new Vector3(x, -y, z);
        par.transform.localScale = scale;

        // A missing list is created on the first burst with this name. The delayed path in Update
        // depends on the key already existing.
        List<DelayParticle> parList;
        if (!m_particleMap.TryGetValue(name, out parList))
        {
            parList = new List<DelayParticle>();
            m_particleMap.Add(name, parList);
        }
        DelayParticle delayParticle = new DelayParticle();
        delayParticle.name = name;
        delayParticle.par = par;
        // A delay of exactly 0 plays at once. Any other value, including a negative one, is queued
        // and started by Update once game time passes startTime.
        if (delay == 0)
        {
            par.gameObject.SetActive(true);
            par.Play();
            if (!string.IsNullOrEmpty(audio))
            {
                AudioController.Play(audio);
            }
            delayParticle.startTime = 0;
            parList.Add(delayParticle);
        }
        else
        {
            par.gameObject.SetActive(false);
            // Example: with game time at 10.0 and delay 0.5, startTime is 10.5, and Update starts
            // the burst on the first frame after that. Pausing game time also holds the burst
            // back.
            delayParticle.startTime = Timer.GetGameTimeSinceStartUp() + delay;
            delayParticle.audio = audio;
            m_delayStartParticles.Add(delayParticle);
        }
        return par;
    }

    /// <summary>
    /// Sweeps finished bursts back to the pool at most once every 3 seconds of system time, not on
    /// every fixed step.
    /// </summary>
    public void FixedUpdate()
    {
             // Example: with lastRemoveTime at 4.0, calls at system times 5.0 and 7.0 return
             // early, and a call at 7.1 sweeps and records 7.1.
             if(Timer.GetSysTimeSinceStartUp()-lastRemoveTime>3f)
        lastRemoveTime = Timer.GetSysTimeSinceStartUp();
        else
        return;

        // Only the list values change during the sweep. The dictionary itself is not modified, so
        // enumerating it while calling RemoveAt on the lists is allowed.
        var enumer = m_particleMap.GetEnumerator();
        while (enumer.MoveNext())
        {
            var parlist = enumer.Current.Value;
            // Iterates backward so RemoveAt does not skip the next element.
            for (int i = parlist.Count - 1; i >= 0; --i)
            {
                var par = parlist[i];
                // startTime 0 marks a burst that has actually started. Delayed bursts only enter
                // m_particleMap after Update resets their startTime to 0.
                if (par.startTime == 0 && par.par.isStopped)
                {
                    // The object is handed back to the pool first and then stopped and hidden.
                    // This order keeps it inactive for its next reuse.
                    GameObjectPool.Instance.FreeToPool(par.par.gameObject);
                    par.par.Stop();
                    par.par.gameObject.SetActive(false);
                    parlist.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Records queued by Update in one frame and removed at the start of the next. Because removal
    /// happens before the loop, a record queued once is gone before it could be queued again.
    /// </summary>
    List<FlyEffectData> dataToRemoveList = new List<FlyEffectData>();
    public void Update()
    {
        // Removal is deferred to the next frame so that RemoveData, which edits m_effectList,
        // never runs while that list is being iterated below.
        if (dataToRemoveList.Count > 0)
        {
            for (int i = 0; i < dataToRemoveList.Count; i++)
            {
                this.RemoveData(dataToRemoveList[i]);
            }
            dataToRemoveList.Clear();
        }
        if (m_effectList.Count > 0)
        {
            // The loop reads Count on every pass, so records added by a callback that runs inside
            // this loop are visited in the same frame.
            for (int i = 0; i < m_effectList.Count; i++)
            {
                var data = m_effectList[i];
                if (data.effectCase == EffectCase.Attractor)
                {
                    // effectWaitTime here is an absolute game time set when a particle passes the
                    // target. Once it has elapsed, the flyer is queued for removal.
                    if (data.effectWaitTime > 0 && Timer.GetGameTimeSinceStartUp() > data.effectWaitTime)
                    {
                        data.effectWaitTime = 0;
                        dataToRemoveList.Add(data);
                    }
                    else
                    {
                        // Positions are local to the flyer's parent, so the attractor target and
                        // the start position have to be in that same local space.
                        Vector2 curPos = new Vector2(data.trans.localPosition.x, data.trans.localPosition.y);
                        // The attraction timer uses Time.realtimeSinceStartup, the clock
                        // PlayFlyEffectWithCount uses for attractor.startTime. effectWaitTime uses
                        // game time instead.
                        if (Time.realtimeSinceStartup > data.attractor.startTime + data.attractor.startAttractWaitTime)
                        {
                            // After the wait, speed decays about 2x per second and is pulled
                            // toward the attractor. The pull strength grows as the distance
                            // shrinks: 1.5 beyond 1500 units, and (1500 - d) / 300 inside that,
                            // e.g. 4.0 at d = 300.
                            data.curSpeed *= (1 - Time.deltaTime * 2);
                            // Damping example: at 60 frames per second deltaTime is about 0.0167,
                            // so each frame keeps about 96.7% of the speed before the pull is
                            // added.
                            var pull = 1.5f;
                            if ((data.attractor.attractor - curPos).magnitude < 1500)
                            {
                                pull = (1500 - (data.attractor.attractor - curPos).magnitude) / 300;
                            }
                            // Example: attractorAcc 400 and a distance of 300 give pull 4.0, so
                            // the speed grows by 400 * 4.0 * 0.0167 * 2, about 53 units/s, toward
                            // the target in one 60 fps frame.
                            data.curSpeed = data.curSpeed + (data.attractor.attractor - curPos).normalized * pull * data.attractor.attractorAcc * Time.deltaTime * 2;
                        }
                        else
                        {
                            // Before the wait ends, gravity pushes downward. The push fades
                            // linearly to zero as the remaining wait time runs out.
                            data.curSpeed = data.curSpeed - Vector2.up * data.attractor.gravity * ((data.attractor.startTime + data.attractor.startAttractWaitTime - Time.realtimeSinceStartup) / data.attractor.startAttractWaitTime) * Time.deltaTime * 3;
                        }
                        // Speed is clamped to 600 units/s. Position then moves by speed *
                        // deltaTime * 2, so the effective cap is 1200 units/s.
                        if (data.curSpeed.magnitude > 600f)
                        {
                            data.curSpeed = data.curSpeed.normalized * 600;
                        }
                        // z is kept as it is, so only x and y move. The factor 2 matches the
                        // factor used in the speed update.
                        data.trans.localPosition = new Vector3(data.trans.localPosition.x + data.curSpeed.x * Time.deltaTime * 2,
                            data.trans.localPosition.y + data.curSpeed.y * Time.deltaTime * 2, data.trans.localPosition.z);
                        curPos = new Vector2(data.trans.localPosition.x, data.trans.localPosition.y);
                        // Arrival is counted as soon as the flyer rises above the target's y,
                        // regardless of x. The reverse branch uses y below the target instead.
                        if (curPos.y > data.attractor.attractor.y)
                        {
                            // The check against the target's y runs every frame, so a flyer that
                            // ends up above the target on its first frame is treated as arrived at
                            // once.
                            if (data.effectSprite == EffectSprite.Particle)
                            {
                                // Particles are hidden but kept for 0.8 s so the emitter can
                                // settle before removal. The check against 0 stops later frames
                                // from pushing the deadline back.
                                if (data.effectWaitTime == 0)
                                {
                                    data.effectWaitTime = Timer.GetGameTimeSinceStartUp() + 0.8f;
                                    var partileEmission = data.particle.emission;
                                    partileEmission.enabled = false;
                                    data.particle.gameObject.SetActive(false);
                                }
                            }
                            else
                            {
                                // A sprite flyer is queued at once. RemoveData then runs its
                                // callback and returns the pooled object on the next frame.
                                dataToRemoveList.Add(data);
                            }
                        }
                    }
                }

                else if (data.effectCase == EffectCase.AttractorReverse)
                {
                    // This branch repeats the Attractor physics step for step. Only the arrival
                    // test below is mirrored.
                    if (data.effectWaitTime > 0 && Timer.GetGameTimeSinceStartUp() > data.effectWaitTime)
                    {
                        data.effectWaitTime = 0;
                        dataToRemoveList.Add(data);
                    }
                    else
                    {
                        // Both branches use the same 600 clamp, the same gravity fade and the same
                        // pull curve, so a change to one should be copied to the other.
                        Vector2 curPos = new Vector2(data.trans.localPosition.x, data.trans.localPosition.y);
                        if (Time.realtimeSinceStartup > data.attractor.startTime + data.attractor.startAttractWaitTime)
                        {
                            data.curSpeed *= (1 - Time.deltaTime * 2);
                            var pull = 1.5f;
                            if ((data.attractor.attractor - curPos).magnitude < 1500)
                            {
                                pull = (1500 - (data.attractor.attractor - curPos).magnitude) / 300;
                            }
                            data.curSpeed = data.curSpeed + (data.attractor.attractor - curPos).normalized * pull * data.attractor.attractorAcc * Time.deltaTime * 2;
                        }
                        else
                        {
                            data.curSpeed = data.curSpeed - Vector2.up * data.attractor.gravity * ((data.attractor.startTime + data.attractor.startAttractWaitTime - Time.realtimeSinceStartup) / data.attractor.startAttractWaitTime) * Time.deltaTime * 3;
                        }
                        if (data.curSpeed.magnitude > 600f)
                        {
                            data.curSpeed = data.curSpeed.normalized * 600;
                        }
                        data.trans.localPosition = new Vector3(data.trans.localPosition.x + data.curSpeed.x * Time.deltaTime * 2,
                            data.trans.localPosition.y + data.curSpeed.y * Time.deltaTime * 2, data.trans.localPosition.z);
                        curPos = new Vector2(data.trans.localPosition.x, data.trans.localPosition.y);

                        // Arrival is counted once the flyer drops below the target's y, so these
                        // flyers are expected to approach from above.
                        if (curPos.y < data.attractor.attractor.y)
                        {
                            if (data.effectSprite == EffectSprite.Particle)
                            {
                                if (data.effectWaitTime == 0)
                                {
                                    data.effectWaitTime = Timer.GetGameTimeSinceStartUp() + 0.8f;
                                    var partileEmission = data.particle.emission;
                                    partileEmission.enabled = false;
                                    data.particle.gameObject.SetActive(false);
                                }
                            }
                            else
                            {
                                dataToRemoveList.Add(data);
                            }
                        }
                    }
                }
                else if (data.effectCase == EffectCase.Straight)
                {
                    // The Straight branch is used by AddFloatEffect and by both AddFlyPartile
                    // overloads.
                    float time;
                    // Flyers on the UI camera use system time; the others use game time. The same
                    // clock must be used here and when startTime is set.
                    if (data.effectSprite == EffectSprite.UIBoardSpriteOnUI
                        || data.effectSprite == EffectSprite.UISingleSpriteOnUI)
                    {
                        time = Timer.GetSysTimeSinceStartUp();
                    }
                    else
                    {
                        time = Timer.GetGameTimeSinceStartUp();
                    }
                    if (time > data.startTime)
                    {
                        // Delayed particles from AddFlyPartile start here. activeSelf going true
                        // means the Play call is made only once.
                        if (data.particle != null && !data.particle.gameObject.activeSelf)
                        {
                            data.particle.gameObject.SetActive(true);
                            data.particle.Play();
                        }
                        // The flyer is removed only after the travel time plus effectWaitTime,
                        // which gives trailing particles time to fade.
                        if (time > data.startTime + data.lifeTime+data.effectWaitTime)
                        {
                            //移动到终点,删除数据
                            dataToRemoveList.Add(data);
                        }
                        else
                        {
                            // Progress is measured against duration, while removal uses lifeTime.
                            // If lifeTime is longer than duration, Lerp clamps at the end and the
                            // sprite stays there with alpha at 0.
                            data.trans.localPosition = Vector3.Lerp(data.start, data.end, (time - data.startTime) / data.duration);
                            // Alpha example: duration 0.5 and 0.25 s elapsed give alpha 0.5, and
                            // the sprite reaches 0 at the end of the move. Particle records have
                            // no sprite and skip this step.
                            if (data.sprite != null)
                            {
                                data.sprite.alpha = 1 - ((time - data.startTime) / data.duration);
                            }
                        }
                    }
                }
                else if (data.effectCase == EffectCase.TweenerFly)
                {
                    // TweenerFly records come from AddFlyEffect and AddFlyEffectWithScale. Their
                    // tweeners move the sprite, and this branch only handles timing events and
                    // removal.
                    float time;
                    if (data.effectSprite == EffectSprite.UIBoardSpriteOnUI
                        || data.effectSprite == EffectSprite.UISingleSpriteOnUI)
                    {
                        time = Timer.GetSysTimeSinceStartUp();
                    }
                    else
                    {
                        time = Timer.GetGameTimeSinceStartUp();
                    }
                    if (time > data.startTime)
                    {
                        // These branches are an else-if chain, so each frame handles at most one
                        // timed event, in this order: show, audio, callback. Timings that fall on
                        // the same frame are spread over successive frames.
                        if (time > data.startTime + data.lifeTime+data.effectWaitTime)
                        {
                            dataToRemoveList.Add(data);
                        }
                        else if (data.displayDelyTime > 0 && time > data.startTime + data.displayDelyTime)
                        {
                            // Zeroing displayDelyTime makes the show step happen once, and it also
                            // stops this branch from taking frames away from the later branches.
                            data.displayDelyTime = 0;
                            data.trans.gameObject.SetActive(true);
                        }
                        else if (data.audioTime > 0 && time > data.startTime + data.audioTime)
                        {
                            if (!string.IsNullOrEmpty(data.audioName))
                            {
                                AudioController.Play(data.audioName);
                                // Clearing audioName makes the sound play once even if this branch
                                // is entered again.
                                data.audioName = null;
                            }
                            data.audioTime = 0;
                        }
                        else if (data.callbackTime > 0 && time > data.startTime + data.callbackTime)
                        {
                            if (data.action != null)
                            {
                                // The action is cleared after it runs, so RemoveData does not run
                                // it again when the record is finally removed.
                                data.action();
                                data.action = null;
                                // The shadow is hidden only when a callback was set, so
                                // data.shadow must not be null for flyers that have an action.
                                data.shadow.gameObject.SetActive(false);
                            }
                            // Trailing particles stop emitting at callback time only when finish
                            // tweens exist. The record still lasts effectWaitTime longer, so
                            // particles already emitted can fade.
                            if (data.trailing != null && data.playingTrailing && data.finishedTweenerLifeTime>0)
                            {
                                List<ParticleSystem> particles = new List<ParticleSystem>();
                                UIToolkits.FindComponents(data.trailing, particles);
                                foreach (var item in particles)
                                {
                                    var tempEmissionModule = item.emission;
                                    tempEmissionModule.enabled = false;
                                }
                                data.playingTrailing = false;
                            }
                            // Both arms of this expression give lifeTime, so the fade-out is
                            // measured from the full life regardless of callbackTime.
                            float lifeTime = data.callbackTime == data.lifeTime ? data.callbackTime : data.lifeTime;
                            // After the fly and finish tweens are done, the sprites are hidden,
                            // but the object stays until effectWaitTime has also passed. Zeroing
                            // callbackTime stops this branch from repeating.
                            if (time > data.startTime + lifeTime + data.finishedTweenerLifeTime)
                            {
                                // Only sprites are hidden here. The object stays in m_effectList
                                // until lifeTime plus effectWaitTime has passed.
                                List<UISprite> sprites = new List<UISprite>();
                                UIToolkits.FindComponents(data.trans, sprites);
                                foreach (var item in sprites)
                                {
                                    item.enabled = false;
                                }
                                if (data.effectWaitTime > 0)
                                {
                                    List<ParticleSystem> particles = new List<ParticleSystem>();
                                    UIToolkits.FindComponents(data.trans, particles);
                                    foreach (var item in particles)
                                    {
                                        var tempEmissionModule = item.emission;
                                        tempEmissionModule.enabled = false;
                                    }
                                }
                                // Zeroing finishedTweenerLifeTime as well keeps the trailing check
                                // above from passing again if this branch were reached later.
                                data.callbackTime = 0;
                                data.finishedTweenerLifeTime = 0;
                            }
                        }
                    }
                }
                else if (data.effectCase == EffectCase.TweenerAttach)
                {
                    // TweenerAttach records come only from AddTweenerAnim, which forces
                    // UISingleSpriteOnUI, so this branch runs on system time.
                    float time;
                    if (data.effectSprite == EffectSprite.UIBoardSpriteOnUI
                        || data.effectSprite == EffectSprite.UISingleSpriteOnUI)
                    {
                        time = Timer.GetSysTimeSinceStartUp();
                    }
                    else
                    {
                        time = Timer.GetGameTimeSinceStartUp();
                    }
                    if (time > data.startTime)
                    {
                        if (time > data.startTime + data.lifeTime+data.effectWaitTime)
                        {
                            dataToRemoveList.Add(data);
                        }
                        else if (data.displayDelyTime > 0 && time > data.startTime + data.displayDelyTime)
                        {
                            data.displayDelyTime = 0;
                            data.trans.gameObject.SetActive(true);
                            // The copy takes over from the original on screen, so the source
                            // transform is hidden while the copy plays. RemoveData shows it again.
                            if (data.tweenAttachTrans != null && data.tweenAttachTrans.gameObject.activeSelf)
                            {
                                data.tweenAttachTrans.gameObject.SetActive(false);
                            }
                        }
                        else if (data.audioTime > 0 && time > data.startTime + data.audioTime)
                        {
                            if (!string.IsNullOrEmpty(data.audioName))
                            {
                                AudioController.Play(data.audioName);
                                data.audioName = null;
                            }
                            data.audioTime = 0;
                        }
                        else if (data.tweenParticleTime > 0 && data.tweenParticle != null && time > data.startTime + data.tweenParticleTime && !data.tweenParticle.gameObject.activeSelf)
                        {
                            data.tweenParticle.gameObject.SetActive(true);
                            // This logs on the frame the tween particle is switched on.
                            Debug.Log("tweenParticle:" + time + " tween:" + (data.startTime + data.tweenParticleTime));
                        }
                        else if (data.callbackTime > 0 && data.action != null && time > data.startTime + data.callbackTime)
                        {
                            // Setting -1 rather than 0 keeps the later branch, which requires
                            // callbackTime == 0, from firing the callback a second time.
                            data.callbackTime = -1;
                            data.action();
                            data.action = null;
                            // Sprites are hidden and particles stop emitting at callback time only
                            // when a linger time was set, leaving effectWaitTime for emitted
                            // particles to die out.
                            if (data.effectWaitTime > 0)
                            {
                                List<UISprite> sprites = new List<UISprite>();
                                UIToolkits.FindComponents(data.trans, sprites);
                                List<ParticleSystem> particles = new List<ParticleSystem>();
                                UIToolkits.FindComponents(data.trans, particles);
                                foreach (var item in sprites)
                                {
                                    item.enabled = false;
                                }
                                foreach (var item in particles)
                                {
                                    var tempEmissionModule = item.emission;
                                    tempEmissionModule.enabled = false;
                                }
                            }
                        }
                        else if (data.callbackTime == 0 && data.effectWaitTime > 0 && time > data.startTime + data.lifeTime)
                        {
                            data.callbackTime = -1;
                            if (data.action != null)
                            {
                                data.action();
                                data.action = null;
                            }
                            List<UISprite> sprites = new List<UISprite>();
                            UIToolkits.FindComponents(data.trans, sprites);
                            List<ParticleSystem> particles = new List<ParticleSystem>();
                            UIToolkits.FindComponents(data.trans, particles);
                            foreach (var item in sprites)
                            {
                                item.enabled = false;
                            }
                            foreach (var item in particles)
                            {
                                var tempEmissionModule = item.emission;
                                tempEmissionModule.enabled = false;
                            }
                        }
                        else if (data.displayDelyTime == 0 && time < data.startTime + data.lifeTime)
                        {
                            if (data.tweenAttachTrans != null && data.tweenAttachTrans.gameObject.activeSelf)
                            {
                                data.tweenAttachTrans.gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
        }
        // Iterates backward because entries are removed as they start. Each started burst moves
        // into m_particleMap so FixedUpdate can reclaim it.
        for (int i = m_delayStartParticles.Count - 1; i >= 0; --i)
        {
            var delayParticle = m_delayStartParticles[i];
            // Game time is compared here, matching the clock AddPartileWithScale used to set
            // startTime.
            if (Timer.GetGameTimeSinceStartUp() > delayParticle.startTime)
            {
                delayParticle.par.gameObject.SetActive(true);
                delayParticle.par.Play();
                delayParticle.startTime = 0;
                if (!string.IsNullOrEmpty(delayParticle.audio))
                {
                    AudioController.Play(delayParticle.audio);
                }
                m_delayStartParticles.RemoveAt(i);
                // AddPartileWithScale always created this key before the delay was queued, so the
                // indexer does not throw here.
                m_particleMap[delayParticle.name].Add(delayParticle);
            }
        }
    }

    /// <summary>
    /// Resets all tweeners to neutral values so pooled objects start clean, returns child effects
    /// to the pool, and restores the original attachment. A pending callback is still invoked here.
    /// </summary>
    void RemoveData(FlyEffectData data)
    {
        // Clearing startTime marks the record as spent.
        data.startTime = 0;
        // Set only for records whose object is not a particle. The object is released at the very
        // end, after the trailing, arrived and tween particle children have gone back to the pool.
        bool needDestoryObj = false;
        // Every tweener is disabled, its onFinished handlers are cleared and its values are put
        // back to neutral: scale to one, position and rotation to zero, alpha to 1. A pooled copy
        // reused by GetFreeFlyEffect then starts from a known state.
        if (data.scaleTweener != null)
        {
            data.scaleTweener.onFinished.Clear();
            data.scaleTweener.enabled = false;
            data.scaleTweener.from = Vector3.one;
            data.scaleTweener.to = Vector3.one;
        }
        if (data.posTweener != null)
        {
            data.posTweener.onFinished.Clear();
            data.posTweener.enabled = false;
            data.posTweener.from = Vector3.zero;
            data.posTweener.to = Vector3.zero;
        }
        if (data.alphaTweener != null)
        {
            data.alphaTweener.onFinished.Clear();
            data.alphaTweener.enabled = false;
            data.alphaTweener.from = 1;
            data.alphaTweener.to = 1;
        }
        if (data.rotationTweener != null)
        {
            data.rotationTweener.onFinished.Clear();
            data.rotationTweener.enabled = false;
            data.rotationTweener.from = Vector3.zero;
            data.rotationTweener.to = Vector3.zero;
        }
      if (data.curvePosTweener != null)
        {
            data.curvePosTweener.onFinished.Clear();
            data.curvePosTweener.enabled = false;
            data.curvePosTweener.from = Vector3.zero;
            data.curvePosTweener.to = Vector3.zero;
        }
        if (data.shadowScaleTweener != null)
        {
            data.shadowScaleTweener.onFinished.Clear();
            data.shadowScaleTweener.enabled = false;
            data.shadowScaleTweener.from = Vector3.one;
            data.shadowScaleTweener.to = Vector3.one;
        }
        // Particle flyers go back to the pool. Any other object is freed or destroyed at the end,
        // after its children have been handed off.
        if (data.particle != null)
        {
            // The particle is stopped and hidden before it is pooled, so a later GetAPartile call
            // gets it back inactive.
            data.particle.Stop();
            data.particle.gameObject.SetActive(false);
            GameObjectPool.Instance.FreeToPool(data.particle.gameObject);
            data.particle = null;
        }
        else if (data.trans != null)
        {
            needDestoryObj = true;
        }
        // The loop keeps counting after RemoveAt. Only one copy of a record is expected, because
        // each Add call appends a fresh record.
        for (int i = 0; i < m_effectList.Count; i++)
        {
            if (m_effectList[i] == data)
            {
                m_effectList.RemoveAt(i);
            }
        }
        // The source that a TweenerAttach copy stood in for is shown again if it is still hidden,
        // and the link is dropped.
        if (data.tweenAttachTrans != null)
        {
            if (data.tweenAttachTrans.gameObject.activeSelf == false)
            {
                data.tweenAttachTrans.gameObject.SetActive(true);
            }
            data.tweenAttachTrans = null;
        }
        if (data.action != null)
        {
            // The action is cleared before it is invoked, so a callback that re-enters this
            // manager cannot fire twice.
            var action = data.action;
            data.action = null;
            action();
        }
        if (data.trailing != null)
        {
            // Trailing and arrived effects are children of the sprite. They are handed back to the
            // pool here, so they are not released together with their parent.
            GameObjectPool.Instance.FreeToPool(data.trailing);
        }
        if (data.arrivedEffect != null)
        {
            GameObjectPool.Instance.FreeToPool(data.arrivedEffect);
        }
        data.effectWaitTime = 0;
        if (data.tweenParticle != null)
        {
            GameObjectPool.Instance.FreeToPool(data.tweenParticle);
            data.tweenParticle = null;
        }
        if (needDestoryObj)
        {
            // Copies made by UIToolkits.Instantiate in AddTweenerAnim are not pooled and are
            // destroyed. Pool-made objects go back to the pool.
            if (GameObjectPool.Instance.IsCacheObject(data.trans.gameObject))
            {
                GameObjectPool.Instance.FreeToPool(data.trans.gameObject);
            }
            else
            {
                UnityEngine.GameObject.Destroy(data.trans.gameObject);
            }
        }
    }

    /// <summary>
    /// OnCreate depends on UIWindowManager.Singleton and on scene objects named NGUIRootGameArea
    /// and NGUIRootUI. Both panels are attached to index 1 of the anchor arrays.
    /// </summary>
    public void OnCreate()
    {
        overlayWindow = GameObject.Instantiate(Resources.Load("StartObjects/OverLayWindow")) as GameObject;
        overlayWindow.transform.parent = UIWindowManager.Singleton.UIAnchorObject[1].transform;
        overlayWindow.name = "OverLayWindow";
        overlayWindow.transform.localPosition = Vector3.zero;
        overlayWindow.transform.localScale = Vector3.one;

        flyPanel = GameObject.Instantiate(Resources.Load("StartObjects/FlyPanel")) as GameObject;
        flyPanel.transform.parent = UIWindowManager.Singleton.GameAnchorObject[1].transform;
        flyPanel.name = "FlyPanel";
        flyPanel.transform.localPosition = Vector3.zero;
        flyPanel.transform.localScale = Vector3.one;
        m_curveManager = GameObject.Instantiate(Resources.Load("StartObjects/CurvesManager")) as GameObject;

        // Both templates are found by the child name FlyObj and then hidden, so only pooled clones
        // of them are ever seen.
        m_flyImgOnGameCamera = UIToolkits.FindComponent<Transform>(flyPanel.transform, "FlyObj").gameObject;
        m_flyImgOnGameCamera.SetActive(false);
        m_flyImgOnUICamera = UIToolkits.FindComponent<Transform>(overlayWindow.transform, "FlyObj").gameObject;
        m_flyImgOnUICamera.gameObject.SetActive(false);
        // Each camera is looked up under its NGUI root by child name. GameObject.Find returns null
        // when a root is missing, and the call fails.
        m_gameCamera = UIToolkits.FindComponent<Camera>(GameObject.Find("NGUIRootGameArea").transform, "Camera");
        m_uiCamera = UIToolkits.FindComponent<Camera>(GameObject.Find("NGUIRootUI").transform, "CameraUI");
        List<FlyEffectAnimationParameter> childFlyEffects = new List<FlyEffectAnimationParameter>();
        // Every FlyEffectAnimationParameter under the curve manager, at any depth, is collected
        // into the curve map.
        UIToolkits.FindComponents(m_curveManager.transform, childFlyEffects);
        // Curve names are matched in lowercase. An empty name is logged but then throws on ToLower
        // if it is null. Duplicates keep the first entry.
        foreach (var item in childFlyEffects)
        {
            if (string.IsNullOrEmpty(item.curveName))
            {
                Debug.LogError("物件 CurvesManager/AnimationCurves 中有动画的CurveName未设定!");
            }
            // Lowercasing the key here, and at lookup, makes preset names case-insensitive.
            if (!m_animCurveMaps.ContainsKey(item.curveName.ToLower()))
            {
                m_animCurveMaps.Add((item.curveName.ToLower()), item);
            }
            else
            {
                Debug.LogError("物件 CurvesManager/AnimationCurves 中有重复的动画配置! " + item.curveName);
            }
        }
        var childAttachFlyEffect = new List<TweenAttchmentParameter>();
        // The attachment presets are collected from the same curve manager tree, into their own
        // map.
        UIToolkits.FindComponents(m_curveManager.transform, childAttachFlyEffect);
        foreach (var item in childAttachFlyEffect)
        {
            if (string.IsNullOrEmpty(item.attachName))
            {
                Debug.LogError("物件 CurvesManager/AttachmentCurves 中有动画的attachName未设定!");
            }
            if (!m_attchmentAnimMaps.ContainsKey(item.attachName.ToLower()))
            {
                m_attchmentAnimMaps.Add((item.attachName.ToLower()), item);
            }
            else
            {
                Debug.LogError("物件 CurvesManager/AttachmentCurves 中有重复的动画配置! " + item.attachName);
            }
        }
    }

    public void AddFreeFlySprite(int num, Transform parent)
    {
        for (int i = 0; i < num; i++)
        {
            FlyEffectData data = new FlyEffectData();
            GameObject go = GameObject.Instantiate(m_flyImgOnGameCamera);
            go.transform.parent = m_flyImgOnGameCamera.transform.parent;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            data.trans = go.transform;
            data.sprite = UI_Extensions.FindChild<UISprite>(go.transform, "UISingle");
            data.posTweener = go.GetComponent<TweenPosition>();
            data.curvePosTweener = data.sprite.GetComponent<TweenPosition>();
            data.scaleTweener = data.sprite.GetComponent<TweenScale>();
            data.alphaTweener = data.sprite.GetComponent<TweenAlpha>();
            data.rotationTweener = data.sprite.GetComponent<TweenRotation>();
            data.effectSprite = EffectSprite.GameElemSprite;
        }
    }

    /// <summary>
    /// Every call builds a new record. Only the GameObject comes from the pool, and all of its
    /// children are deactivated before the right sprite and shadow are switched on.
    /// </summary>
    FlyEffectData GetFreeFlyEffect(EffectSprite flyCase, string name, Transform parent)
    {
        // A fresh record is built on every call. Only the GameObject is reused through the pool,
        // with the Cache5min level.
        FlyEffectData data = new FlyEffectData();
        if (flyCase != EffectSprite.Particle)
        {
            GameObject go;
            // GameElemSprite, GameElemSprite1 and UISIngleSprite clone the game-camera template.
            // UISingleSpriteOnUI, UIBoardSpriteOnUI and any other non-particle case clone the
            // UI-camera template.
            if (flyCase == EffectSprite.GameElemSprite
                || flyCase == EffectSprite.GameElemSprite1)
            {
                go = GameObjectPool.Instance.Instantiate(m_flyImgOnGameCamera, GameObjectPool.CacheLevel.Cache5min);
                go.transform.parent = m_flyImgOnGameCamera.transform.parent;
            }
            else if (flyCase == EffectSprite.UISIngleSprite)
            {
                go = GameObjectPool.Instance.Instantiate(m_flyImgOnGameCamera, GameObjectPool.CacheLevel.Cache5min);
                go.transform.parent = m_flyImgOnGameCamera.transform.parent;
            }
            else if (flyCase == EffectSprite.UISingleSpriteOnUI)
            {
                go = GameObjectPool.Instance.Instantiate(m_flyImgOnUICamera, GameObjectPool.CacheLevel.Cache5min);
                go.transform.parent = m_flyImgOnUICamera.transform.parent;
            }
            else if (flyCase == EffectSprite.UIBoardSpriteOnUI)
            {
                go = GameObjectPool.Instance.Instantiate(m_flyImgOnUICamera, GameObjectPool.CacheLevel.Cache5min);
                go.transform.parent = m_flyImgOnUICamera.transform.parent;
            }
            else
            {
                go = GameObjectPool.Instance.Instantiate(m_flyImgOnUICamera, GameObjectPool.CacheLevel.Cache5min);
                go.transform.parent = m_flyImgOnUICamera.transform.parent;
            }
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.transform.localEulerAngles = Vector3.zero;
            // Every transform, the root included, is deactivated so that no child left on by an
            // earlier user shows. The root is reactivated further down.
            var children = go.GetComponentsInChildren<Transform>();
            foreach (var item in children)
            {
                item.gameObject.SetActive(false);
            }
            // GameElemSprite1 and UIBoardSpriteOnUI pick other child sprites. Any case not listed
            // leaves sprite null, which throws below.
            if (flyCase == EffectSprite.GameElemSprite
           || flyCase == EffectSprite.UISIngleSprite
            || flyCase == EffectSprite.UISingleSpriteOnUI)
            {
                data.sprite = UI_Extensions.FindChild<UISprite>(go.transform, "UISingle");
                data.shadow = UI_Extensions.FindChild<UISprite>(go.transform, "UISingleShadow");
            }
            if (flyCase == EffectSprite.UIBoardSpriteOnUI)
            {
                data.sprite = UI_Extensions.FindChild<UISprite>(go.transform, "UIBoard");
                data.shadow = UI_Extensions.FindChild<UISprite>(go.transform, "UIBoardShadow");
            }
            if (flyCase == EffectSprite.GameElemSprite1)
            {
                data.sprite = UI_Extensions.FindChild<UISprite>(go.transform, "UIGameElement");
                data.shadow = UI_Extensions.FindChild<UISprite>(go.transform, "UIGameElementShadow");
            }

            // The chosen sprite is turned on and its shadow stays off. AddFlyEffect turns the
            // shadow on only when the preset names a shadow image.
            data.sprite.gameObject.SetActive(true);
            data.shadow.gameObject.SetActive(false);
            data.trans = go.transform;
            data.trans.gameObject.SetActive(true);
            // The position tweener sits on the root. The curve, scale, alpha and rotation tweeners
            // sit on the sprite, so curve offsets and scaling stack on top of the root's movement.
            data.posTweener = go.GetComponent<TweenPosition>();
            data.curvePosTweener = data.sprite.GetComponent<TweenPosition>();
            data.scaleTweener = data.sprite.GetComponent<TweenScale>();
            data.alphaTweener = data.sprite.GetComponent<TweenAlpha>();
            data.rotationTweener = data.sprite.GetComponent<TweenRotation>();
            data.shadowScaleTweener = data.shadow.GetComponent<TweenScale>();
            // Styles are set back to Once because a pooled object may still have a looping style
            // from its previous user.
            data.posTweener.style = UITweener.Style.Once;
            data.curvePosTweener.style = UITweener.Style.Once;
            data.scaleTweener.style = UITweener.Style.Once;
            data.alphaTweener.style = UITweener.Style.Once;
            data.rotationTweener.style = UITweener.Style.Once;
            data.sprite.spriteName = name;
            // The sprite and the curve tween child are moved back to the origin, so a pooled copy
            // does not start from where its last flight ended.
            data.curvePosTweener.transform.localPosition = Vector3.zero;
            data.sprite.transform.localEulerAngles = Vector3.zero;
            data.sprite.transform.localPosition = Vector3.zero;
            data.sprite.transform.localScale = Vector3.one;
        }
        else if (flyCase == EffectSprite.Particle)
        {
            // Particle records carry no sprite or tweeners, so callers must not touch those fields
            // for Particle flyers.
            data.particle = GetAPartile(name, parent);
            // The parent argument only matters while GetAPartile instantiates the particle. The
            // particle is then moved under the game-camera template's parent.
            data.trans = data.particle.transform;
            data.partileName = name;
            data.trans.parent = m_flyImgOnGameCamera.transform.parent;
            data.trans.localScale = Vector3.one;

        }
        data.effectSprite = flyCase;
        return data;
    }

    /// <summary>
    /// The action is not run on arrival here. It runs from RemoveData once Update has queued the
    /// arrived record.
    /// </summary>
    public void AddFlyEffectWithAttractor(FlyAttractor attractor, EffectSprite flyEffectCase, string name, Vector2 startPos, Action action, float scale = 1)
    {
        FlyEffectData data = GetFreeFlyEffect(flyEffectCase, name, null);
        data.trans.gameObject.SetActive(true);
        data.sprite.gameObject.SetActive(true);
        data.sprite.enabled = true;
        // MakePixelPerfect sets the sprite to its native size, and the scale argument then
        // enlarges the whole flyer through the transform.
        data.sprite.MakePixelPerfect();
        data.trans.localPosition = new Vector3(startPos.x, startPos.y, 0);

        data.trans.localScale = new Vector3(scale, scale, 1);
        data.attractor = attractor;
        data.curSpeed = attractor.startSpeed;
        data.action = action;
        data.effectCase = EffectCase.Attractor;
        this.m_effectList.Add(data);
        // Sprite flyers set this flag to true and particle flyers set it to false. The last call
        // wins, so a later particle call clears a flag set earlier by a sprite.
        NeedWaitFlyingToCheckStageFinish = true;
    }

    public void AddFlyEffectWithAttractor(FlyAttractor attractor, string name, Vector2 startPos, Action action, float scale = 1)
    {
        AddFlyEffectWithAttractor(attractor, EffectSprite.GameElemSprite, name, startPos, action, scale);
    }

    public void AddFlyEffectOnSingleUIWithAttractor(FlyAttractor attractor, string name, Vector2 startPos, Action action, float scale = 1)
    {
        AddFlyEffectWithAttractor(attractor, EffectSprite.UISIngleSprite, name, startPos, action, scale);
    }

    /// <summary>
    /// This overload keeps unit scale, unlike the overload without a parent, which applies the 580
    /// * Factor3D burst scale.
    /// </summary>
    public void AddFlyPartileWithAttractor(FlyAttractor attractor, string name, Vector2 startPos, Action action, Transform parent)
    {
        FlyEffectData data = GetFreeFlyEffect(EffectSprite.Particle, name, parent);
        data.particle.gameObject.SetActive(true);
        var partileEmission = data.particle.emission;
        partileEmission.enabled = true;
        data.particle.transform.localScale = Vector3.one;
        data.particle.transform.localPosition = new Vector3(startPos.x, startPos.y, 0);
        data.attractor = attractor;
        data.curSpeed = attractor.startSpeed;
        data.action = action;
        data.effectCase = EffectCase.Attractor;
        this.m_effectList.Add(data);
        NeedWaitFlyingToCheckStageFinish = false;
    }

    public void AddFlyPartileWithAttractor(FlyAttractor attractor, string name, Vector2 startPos, Action action)
    {
        FlyEffectData data = GetFreeFlyEffect(EffectSprite.Particle, name, null);
        data.particle.gameObject.SetActive(true);
        var partileEmission = data.particle.emission;
        partileEmission.enabled = true;
        // z is set to 200, not 1, so the particle is also stretched in depth.
        data.particle.transform.localScale = new Vector3(580 * BaseApplication.BaseSingleton.Factor3D, 580 * BaseApplication.BaseSingleton.Factor3D, 200);
        data.particle.transform.localPosition = new Vector3(startPos.x, startPos.y, 0);
        data.attractor = attractor;
        data.curSpeed = attractor.startSpeed;
        data.action = action;
        data.effectCase = EffectCase.Attractor;
        this.m_effectList.Add(data);
        NeedWaitFlyingToCheckStageFinish = false;
    }

    /// <summary>
    /// Board sprites are not made pixel perfect unless asked, so they keep whatever size the pooled
    /// sprite already has.
    /// </summary>
    public void AddFlyEffectWithAttractorOnUI(FlyAttractor attractor, string name, Vector2 startPos, Action action, bool isPixelPerfect = false)
    {
        var data = GetFreeFlyEffect(EffectSprite.UIBoardSpriteOnUI, name, null);
        data.sprite.gameObject.SetActive(true);
        if (isPixelPerfect)
        {
            data.sprite.MakePixelPerfect();
        }
        data.trans.localPosition = new Vector3(startPos.x, startPos.y, 0);
        data.attractor = attractor;
        data.curSpeed = attractor.startSpeed;
        data.action = action;
        data.effectCase = EffectCase.Attractor;
        this.m_effectList.Add(data);
        NeedWaitFlyingToCheckStageFinish = true;
    }

    public void AddFlyEffectWithAttractorOnUIReverse(FlyAttractor attractor, string name, Vector2 startPos, Action action, bool isPixelPerfect = false)
    {
        AddFlyEffectWithAttractorReverse(attractor, EffectSprite.UIBoardSpriteOnUI, name, startPos, action, isPixelPerfect);
    }

    public void AddFlyEffectWithAttractorOnUISingleReverse(FlyAttractor attractor, string name, Vector2 startPos, Action action, bool isPixelPerfect = false)
    {
        AddFlyEffectWithAttractorReverse(attractor, EffectSprite.UISingleSpriteOnUI, name, startPos, action, isPixelPerfect);
    }

    /// <summary>
    /// This is the only attractor adder that returns its record, so a caller can keep adjusting the
    /// flyer after it has been added.
    /// </summary>
    public FlyEffectData AddFlyEffectWithAttractorReverse(FlyAttractor attractor, EffectSprite flyEffectCase, string name, Vector2 startPos, Action action, bool isPixelPerfect = false)
    {
        var data = GetFreeFlyEffect(flyEffectCase, name, null);
        data.sprite.gameObject.SetActive(true);
        if (isPixelPerfect)
        {
            data.sprite.MakePixelPerfect();
        }
        data.trans.localPosition = new Vector3(startPos.x, startPos.y, 0);
        data.attractor = attractor;
        data.curSpeed = attractor.startSpeed;
        data.action = action;
        data.effectCase = EffectCase.AttractorReverse;
        this.m_effectList.Add(data);
        NeedWaitFlyingToCheckStageFinish = true;
        return data;
    }

    public void AddFlyPartileWithAttractorReverse(FlyAttractor attractor, string name, Vector2 startPos, Action action)
    {
        // overlayWindow is passed only as the parent during instantiation. GetFreeFlyEffect then
        // reparents the particle under the game-camera template's parent.
        FlyEffectData data = GetFreeFlyEffect(EffectSprite.Particle, name, overlayWindow.transform);
        data.particle.gameObject.SetActive(true);
        var partileEmission = data.particle.emission;
        partileEmission.enabled = true;
        data.particle.transform.localScale = new Vector3(580 * BaseApplication.BaseSingleton.Factor3D, 580 * BaseApplication.BaseSingleton.Factor3D, 200);
        data.particle.transform.localPosition = new Vector3(startPos.x, startPos.y, 0);
        data.attractor = attractor;
        data.curSpeed = attractor.startSpeed;
        data.action = action;
        data.effectCase = EffectCase.AttractorReverse;
        // 0 until the particle passes the target; Update then sets the absolute time to remove it.
        data.effectWaitTime = 0;
        this.m_effectList.Add(data);
        NeedWaitFlyingToCheckStageFinish = false;
    }

    public void AddFloatEffect(string spriteName, Vector2 pos)
    {
        // UISingleSpriteOnUI makes the Straight branch in Update read system time, the same clock
        // used for startTime below.
        var data = GetFreeFlyEffect(EffectSprite.UISingleSpriteOnUI, spriteName, null);
        data.sprite.MakePixelPerfect();
        data.sprite.gameObject.SetActive(true);
        data.start = pos;
        // Floats 100 units upward and fades out over 0.5 s.
        data.end = new Vector2(pos.x, pos.y+100);
        data.effectSprite = EffectSprite.UISingleSpriteOnUI;
        data.startTime = Timer.GetSysTimeSinceStartUp();
        data.effectCase = EffectCase.Straight;
        data.duration = 0.5f;
        data.lifeTime = 0.5f;
        // A null attractor keeps the Attractor branches out of the way. Straight records never
        // read it.
        data.attractor = null;
        this.m_effectList.Add(data);

    }

    public Transform AddTweenerAnim(string attachName, Transform attachTrans, float delay = 0, Action callback = null)
    {
        AnimParameter pars = new AnimParameter();
        // Only the name, callback and delay are set. Every other AnimParameter field stays at its
        // default, so every tween value comes from the preset.
        pars.effectName = attachName;
        pars.callback = callback;
        pars.delay = delay;
        return AddTweenerAnim(pars, attachTrans);
    }

    public Transform AddTweenerAnim(string attachName, Transform attachTrans, Action callback = null)
    {
        AnimParameter pars = new AnimParameter();
        pars.effectName = attachName;
        pars.callback = callback;
        pars.delay = 0;
        return AddTweenerAnim(pars, attachTrans);
    }

    TweenAttchmentParameter GetTweenerAttachmentParameter(string attachName)
    {
        // The name is lowercased to match the keys built in OnCreate.
        if (m_attchmentAnimMaps.ContainsKey(attachName.ToLower()))
        {
            return m_attchmentAnimMaps[attachName.ToLower()];
        }
        else
        {
            // Unknown names throw, so the null check in the caller never triggers.
            throw new Exception("not found attach anim " + attachName);
        }
    }

    public Transform AddTweenerAnim(AnimParameter pars, Transform attachTrans)
    {

        // This call throws on an unknown name instead of returning null.
        var attach = GetTweenerAttachmentParameter(pars.effectName);
        if (attach == null)
        {
            return null;
        }
        // With hideSelfOnPlay the source is hidden at once, before any delay, and RemoveData shows
        // it again when the copy is removed.
        if (attach.hideSelfOnPlay && attachTrans != null)
        {
            attachTrans.gameObject.SetActive(false);
        }
        Vector3 pos = Vector3.zero;
        Vector3 posWorld = Vector3.zero;
        FlyEffectData data = null;
        // The non-justImg path clones attachTrans, so attachTrans must not be null. Here pos and
        // posWorld stay in the source's local space.
        if (!pars.justImg)
        {
            data = new FlyEffectData();
            GameObject go = null;
            // When not justImg, the attachment itself is cloned. Buttons on the copy are disabled
            // so it cannot take clicks. Every tweener type is ensured to exist, because the code
            // below uses all of them.
            go = UIToolkits.Instantiate(attachTrans.gameObject);
            // The position tween starts from the source's local position, so the copy is expected
            // to sit under the same kind of parent as the source.
            pos = attachTrans.localPosition;
            posWorld = attachTrans.localPosition;
            data.tweenAttachTrans = attachTrans;
            data.posTweener = go.GetComponent<TweenPosition>();
            //进行位移动画的图片始终要保持玩满的动画组件，至少得有TweenPosition动画组件
            if (data.posTweener == null)
            {
                data.posTweener = go.AddComponent<TweenPosition>();
            }
            data.scaleTweener = go.GetComponent<TweenScale>();
            if (data.scaleTweener == null)
            {
                data.scaleTweener = go.AddComponent<TweenScale>();
            }
            data.alphaTweener = go.GetComponent<TweenAlpha>();
            if (data.alphaTweener == null)
            {
                data.alphaTweener = go.AddComponent<TweenAlpha>();
            }
            data.rotationTweener = go.GetComponent<TweenRotation>();
            if (data.rotationTweener == null)
            {
                data.rotationTweener = go.AddComponent<TweenRotation>();
            }
            data.trans = go.transform;
            // A UIWidget is added when the clone has none, which gives the alpha tween a widget to
            // fade.
            if (go.GetComponent<UIWidget>() == null)
            {
                go.AddComponent<UIWidget>();
            }
            var buttons = new List<UIButton>();
            UIToolkits.FindComponents(go.transform, buttons);
            foreach (var item in buttons)
            {
                item.enabled = false;
            }
        }
        else
        {
            Vector3 trantPos = Vector3.zero;

            // The justImg path takes a pooled flyer instead of cloning. Its type decides which
            // camera converts positions below.
            data = this.GetFreeFlyEffect(pars.spriteAtlast, pars.imgName, null);
            {
                if (attachTrans != null)
                {
                    if (data.effectSprite == EffectSprite.GameElemSprite
                        || data.effectSprite == EffectSprite.UISIngleSprite
                        || data.effectSprite == EffectSprite.GameElemSprite1)
                    {
                        // The screen position becomes the tween base through pos and posWorld,
                        // while the flyer itself is placed at the source's world position.
                        pos = UIToolkits.GetUIObjectScreenPos(attachTrans, m_gameCamera);
                        posWorld = UIToolkits.GetUIObjectScreenPos(attachTrans, m_gameCamera);
                    }
                    else
                    {
                        pos = UIToolkits.GetUIObjectScreenPos(attachTrans, m_uiCamera);
                        posWorld = UIToolkits.GetUIObjectScreenPos(attachTrans, m_uiCamera);
                    }
                    trantPos = attachTrans.position;
                }
                else {
                    
                    pos = pars.posFrom;
                    posWorld = pars.posFrom;

                    if (data.effectSprite == EffectSprite.GameElemSprite
                         || data.effectSprite == EffectSprite.UISIngleSprite
                         || data.effectSprite == EffectSprite.GameElemSprite1)
                    {
                        // With no attach transform, posFrom is treated as a screen position and
                        // turned into world space, using absolute values of each coordinate.
                        trantPos = m_gameCamera.ScreenToWorldPoint(new Vector3(Math.Abs(pos.x), Math.Abs(pos.y), Math.Abs(pos.z)));
                    }
                    else
                    {
                        trantPos = m_uiCamera.ScreenToWorldPoint(new Vector3(Math.Abs(pos.x), Math.Abs(pos.y), Math.Abs(pos.z)));
                    }
                }
            }
            // Setting spriteName again here repeats what GetFreeFlyEffect did with the same name.
            data.sprite.spriteName = pars.imgName;
            data.sprite.gameObject.SetActive(true);
            data.sprite.enabled = true;
            data.sprite.alpha = 1;

            // The world position is set before the tweens start. The position tween, if any, then
            // takes over on its first update.
            data.trans.position = trantPos;
            // A nonzero preset spriteSize fixes the size in whole units, for example (64.7, 32.2)
            // becomes 64 by 32. Otherwise the native sprite size is used.
            if (attach.spriteSize != Vector2.zero)
            {
                data.sprite.width = (int)attach.spriteSize.x;
                data.sprite.height = (int)attach.spriteSize.y;
            }
            else
            {
                data.sprite.MakePixelPerfect();
            }
        }

        // With ignoreTimeScale false the tweens follow Unity's scaled time, while Update times
        // this record by system time. A changed timeScale can make the two drift apart.
        data.posTweener.ignoreTimeScale = false;
        data.scaleTweener.ignoreTimeScale = false;
        data.alphaTweener.ignoreTimeScale = false;
        data.rotationTweener.ignoreTimeScale = false;
        // Every tweener starts disabled. Only the use flags below reset and play them.
        data.posTweener.enabled = false;
        data.scaleTweener.enabled = false;
        data.alphaTweener.enabled = false;
        data.rotationTweener.enabled = false;
        // The longest delay and the longest duration are kept separately. Example: alpha 0.5 s
        // after 0.1 s and position 0.3 s after 0.4 s give 0.4 + 0.5 = 0.9, though no single tween
        // ends later than 0.7.
        float timeLongest = 0;
        float delyLongest = 0;
        data.action = pars.callback;
        if (attach.particle != null)
        {
            var particleObj = GameObjectPool.Instance.Instantiate(attach.particle, GameObjectPool.CacheLevel.Cache5min);
            // A reused cached effect gets its emission switched back on, because Update switches
            // emission off on these particles before removal.
            if (GameObjectPool.Instance.IsCacheObject(particleObj))
            {
                List<ParticleSystem> particles = new List<ParticleSystem>();
                UIToolkits.FindComponents(particleObj.transform, particles);
                foreach (var item in particles)
                {
                    var tempEmissionModule = item.emission;
                    tempEmissionModule.enabled = true;
                }
            }
            // In the justImg path the particle follows the sprite, and in the clone path it
            // follows the clone's root.
            if (pars.justImg)
            {
                particleObj.transform.parent = data.sprite.transform;
            }
            else
            {
                particleObj.transform.parent = data.trans;
            }
            particleObj.transform.localScale = Vector3.one;
            particleObj.transform.localPosition = attach.particlePos;
            data.tweenParticle = particleObj;
            data.tweenParticle.gameObject.SetActive(false);
            // The particle stays hidden until Update passes startTime plus particleTime.
            data.tweenParticleTime = attach.particleTime;
            // The linger time after life is capped at 1 second.
            if (attach.totalTime > 1)
            {
                data.effectWaitTime = 1;
            }
            else
            {
                data.effectWaitTime = attach.totalTime;
            }
        }
        if (attach.useAlpha)
        {
            if (pars.alphaDuration == 0)
            {
                timeLongest = Mathf.Max(timeLongest, attach.alphaDuration);
            }
            else
            {
                timeLongest = Mathf.Max(timeLongest, pars.alphaDuration);
            }

            if (pars.alphaDely == 0)
            {
                delyLongest = Mathf.Max(delyLongest, attach.alphaDely);
            }
            else
            {
                delyLongest = Mathf.Max(delyLongest, pars.alphaDely);
            }

            // Each tweener's style is copied from the preset, so a looping preset keeps looping
            // until RemoveData disables the tweener.
            data.alphaTweener.style = attach.alphaType;

            // Zero means "use the preset", so an explicit 0 from the caller cannot override a
            // nonzero preset value. The same rule applies to every pars field below.
            if (pars.alphaFrom == 0)
            {
                data.alphaTweener.from = attach.alphaFrom;
            }
            else
            {
                data.alphaTweener.from = pars.alphaFrom;
            }

            if (pars.alphaTo == 0)
            {
                data.alphaTweener.to = attach.alphaTo;
            }
            else
            {
                data.alphaTweener.to = pars.alphaTo;
            }

            if (pars.alphaDuration == 0)
            {
                data.alphaTweener.duration = attach.alphaDuration;
            }
            else
            {
                data.alphaTweener.duration = pars.alphaDuration;
            }

            if (pars.alphaDely == 0)
            {
                data.alphaTweener.delay = attach.alphaDely;
            }
            else
            {
                data.alphaTweener.delay = pars.alphaDely;
            }
            data.alphaTweener.animationCurve = attach.alphaCure;
            // ResetToBeginning runs before PlayForward, so a reused tweener restarts from from and
            // not from where it last stopped.
            data.alphaTweener.ResetToBeginning();
            data.alphaTweener.PlayForward();
        }

        if (attach.usePos)
        {
            if (pars.posDuration == 0)
            {
                timeLongest = Mathf.Max(timeLongest, attach.posDuration);
            }
            else
            {
                timeLongest = Mathf.Max(timeLongest, pars.posDuration);
            }
            if (pars.posDely == 0)
            {
                delyLongest = Mathf.Max(delyLongest, attach.posDely);
            }
            else
            {
                delyLongest = Mathf.Max(delyLongest, pars.posDely);
            }
            data.posTweener.style = attach.posType;
            // posFrom and posTo act as offsets from posWorld here. Example: posWorld (100,0,0)
            // with offset (0,50,0) moves from (100,50,0) to (100,0,0) when reversed, and from
            // (100,0,0) to (100,50,0) otherwise.
            if (attach.posReverse)
            {
                if (pars.posFrom == Vector3.zero)
                {
                    data.posTweener.from = new Vector3(posWorld.x + attach.posMoveOffset.x, posWorld.y + attach.posMoveOffset.y, posWorld.z + attach.posMoveOffset.z);
                }
                else
                {
                    data.posTweener.from = new Vector3(posWorld.x + pars.posFrom.x, posWorld.y + pars.posFrom.y, posWorld.z + pars.posFrom.z);
                }
                data.posTweener.to = posWorld;
            }
            else
            {
                data.posTweener.from = posWorld;
                if (pars.posTo == Vector3.zero)
                {
                    data.posTweener.to = new Vector3(posWorld.x + attach.posMoveOffset.x, posWorld.y + attach.posMoveOffset.y, posWorld.z + attach.posMoveOffset.z);
                }
                else
                {
                    data.posTweener.to = new Vector3(posWorld.x + pars.posTo.x, posWorld.y + pars.posTo.y, posWorld.z + pars.posTo.z);
                }
            }
            if (pars.posDuration == 0)
            {
                data.posTweener.duration = attach.posDuration;
            }
            else
            {
                data.posTweener.duration = pars.posDuration;
            }
            if (pars.posDely == 0)
            {
                data.posTweener.delay = attach.posDely;
            }
            else
            {
                data.posTweener.delay = pars.posDely;
            }
            data.posTweener.animationCurve = attach.posCure;
            data.posTweener.ResetToBeginning();
            data.posTweener.PlayForward();
        }
        if (attach.useScale)
        {
            // Scale values are multiplied by the source's local scale. Example: scaleFrom
            // (0.5,0.5,1) on a source scaled (2,2,1) starts at (1,1,1).
            var attachScale = Vector3.one;
            if (attachTrans != null)
            {
                attachScale = attachTrans.localScale;
            }
            if (pars.scaleDuration == 0)
            {
                timeLongest = Mathf.Max(timeLongest, attach.scaleDuration);
            }
            else
            {
                timeLongest = Mathf.Max(timeLongest, pars.scaleDuration);
            }
            if (pars.scaleDely == 0)
            {
                delyLongest = Mathf.Max(delyLongest, attach.scaleDely);
            }
            else
            {
                delyLongest = Mathf.Max(delyLongest, pars.scaleDely);
            }
            data.scaleTweener.style = attach.scaleType;
            if (pars.scaleFrom != Vector3.zero)
            {
                data.scaleTweener.from = new Vector3(pars.scaleFrom.x * attachScale.x, pars.scaleFrom.y * attachScale.y, pars.scaleFrom.z * attachScale.z);
            }
            else
            {
                data.scaleTweener.from = new Vector3(attach.scaleFrom.x * attachScale.x, attach.scaleFrom.y * attachScale.y, attach.scaleFrom.z * attachScale.z);
            }
            if (pars.scaleTo != Vector3.zero)
            {
                data.scaleTweener.to = new Vector3(pars.scaleTo.x * attachScale.x, pars.scaleTo.y * attachScale.y, pars.scaleTo.z * attachScale.z);
            }
            else
            {
                data.scaleTweener.to = new Vector3(attach.scaleTo.x * attachScale.x, attach.scaleTo.y * attachScale.y, attach.scaleTo.z * attachScale.z);
            }
            // Scale and rotation use > 0 rather than == 0, so a negative override falls back to
            // the preset here, while the timing math above would take it.
            if (pars.scaleDuration > 0)
            {
                data.scaleTweener.duration = pars.scaleDuration;
            }
            else
            {
                data.scaleTweener.duration = attach.scaleDuration;
            }
            if (pars.scaleDely > 0)
            {
                data.scaleTweener.delay = pars.scaleDely;
            }
            else
            {
                data.scaleTweener.delay = attach.scaleDely;
            }
            data.scaleTweener.animationCurve = attach.scaleCure;
            data.scaleTweener.ResetToBeginning();
            data.scaleTweener.PlayForward();
        }
        if (attach.useRotation)
        {
            if (pars.roattionDuration == 0)
            {
                timeLongest = Mathf.Max(timeLongest, attach.rotationDuration);
            }
            else
            {
                timeLongest = Mathf.Max(timeLongest, pars.roattionDuration);
            }
            if (pars.rotationDely == 0)
            {
                delyLongest = Mathf.Max(delyLongest, attach.rotationDely);
            }
            else
            {
                delyLongest = Mathf.Max(delyLongest, pars.rotationDely);
            }
            data.rotationTweener.style = attach.rotationType;
            if (pars.rotationFrom != Vector3.zero)
            {
                // Rotation values are offsets added to the flyer's current local angles, not
                // absolute angles.
                data.rotationTweener.from = new Vector3(pars.rotationFrom.x + data.trans.localEulerAngles.x, pars.rotationFrom.y + data.trans.localEulerAngles.y, pars.rotationFrom.z + data.trans.localEulerAngles.z);
            }
            else
            {
                data.rotationTweener.from = new Vector3(attach.rotationFrom.x + data.trans.localEulerAngles.x, attach.rotationFrom.y + data.trans.localEulerAngles.y, attach.rotationFrom.z + data.trans.localEulerAngles.z);
            }
            if (pars.rotationTo != Vector3.zero)
            {
                data.rotationTweener.to = new Vector3(pars.rotationTo.x + data.trans.localEulerAngles.x, pars.rotationTo.y + data.trans.localEulerAngles.y, pars.rotationTo.z + data.trans.localEulerAngles.z);
            }
            else
            {
                data.rotationTweener.to = new Vector3(attach.rotationTo.x + data.trans.localEulerAngles.x, attach.rotationTo.y + data.trans.localEulerAngles.y, attach.rotationTo.z + data.trans.localEulerAngles.z);
            }
            if (pars.roattionDuration > 0)
            {
                data.rotationTweener.duration = pars.roattionDuration;
            }
            else
            {
                data.rotationTweener.duration = attach.rotationDuration;
            }
            if (pars.rotationDely > 0)
            {
                data.rotationTweener.delay = pars.rotationDely;
            }
            else
            {
                data.rotationTweener.delay = attach.rotationDely;
            }
            data.rotationTweener.animationCurve = attach.rotationCure;
            data.rotationTweener.ResetToBeginning();
            data.rotationTweener.PlayForward();
        }

        // System time goes with the forced UISingleSpriteOnUI type below. Set before effectSprite,
        // it is only read once Update runs.
        data.startTime = Timer.GetSysTimeSinceStartUp();
        data.displayDelyTime = pars.delay;
        // The type is forced to UISingleSpriteOnUI so Update uses system time, matching startTime
        // here.
        data.effectSprite = EffectSprite.UISingleSpriteOnUI;
        // Lifetime priority is: an explicit duration, then the preset totalTime, then the longest
        // delay plus the longest tween. The start delay is always added. Example: delay 0.2 with
        // tweens of 0.5 s delayed by 0.1 gives 0.8.
        if (pars.duration == 0)
        {
            if (attach.totalTime > 0)
            {
                data.lifeTime = attach.totalTime + pars.delay;
            }
            else
            {
                data.lifeTime = delyLongest + timeLongest + pars.delay;
            }
        }
        else
        {
            data.lifeTime = pars.duration + pars.delay;
        }
        data.effectCase = EffectCase.TweenerAttach;
        // A delayed copy stays hidden until Update reaches displayDelyTime, unless delyButShow
        // turns it back on below.
        data.trans.gameObject.SetActive(data.displayDelyTime == 0);
        data.attractor = null;
        if (attach.callbackTime > 0)
        {
            // Example: preset callbackTime 0.3 with delay 0.2 fires the callback at 0.5 s after
            // startTime.
            data.callbackTime = attach.callbackTime + pars.delay;
        }
        else
        {
            // Without a preset callback time, the callback fires at the end of the life.
            data.callbackTime = data.lifeTime;
        }
        this.m_effectList.Add(data);

        // The delyButShow setting overrides the hiding above, so both copy and source are visible
        // during the delay.
        if (attach.delyButShow)
        {
            data.trans.gameObject.gameObject.SetActive(true);
            if (attachTrans!=null)
            {
                attachTrans.gameObject.SetActive(true);
            }
        }
        // The result is the clone or the pooled flyer, not attachTrans. It is pooled or destroyed
        // once the record is removed.
        return data.trans;
    }

    public void AddTweenerImgAnim(EffectSprite flyCase, string imgName, string attachName, Transform attachTrans, float dely = 0, Action callback = null)
    {
        AnimParameter pars = new AnimParameter();
        // justImg makes AddTweenerAnim fly a pooled sprite of the given type and image instead of
        // cloning attachTrans.
        pars.justImg = true;
        pars.spriteAtlast = flyCase;
        pars.imgName = imgName;
        pars.effectName = attachName;
        pars.delay = dely;
        pars.callback = callback;
        AddTweenerAnim(pars, attachTrans);
    }

    public float AddFlyEffect(EffectSprite flyCase, string flyImgName, Vector3 from, Vector3 to, float duration = 0, float startDelay = 0, Action callback = null)
    {
        AnimParameter pars = new AnimParameter();
        // This overload uses the preset named "default", which GetFlyEffectParameters also falls
        // back to for unknown names.
        pars.effectName = "default";
        pars.imgName = flyImgName;
        pars.spriteAtlast = flyCase;
        pars.posFrom = from;
        pars.posTo = to;
        pars.duration = duration;
        pars.delay = startDelay;
        pars.callback = callback;
        return AddFlyEffect(pars);
    }
    public float AddFlyEffect(EffectSprite flyCase, string flyImgName, string effectName, Vector3 from, Vector3 to, float duration = 0, float startDelay = 0, Action callback = null)
    {
        AnimParameter pars = new AnimParameter();
        pars.effectName = effectName;
        pars.imgName = flyImgName;
        pars.spriteAtlast = flyCase;
        pars.posFrom = from;
        pars.posTo = to;
        pars.duration = duration;
        pars.delay = startDelay;
        pars.callback = callback;
        return AddFlyEffect(pars);
    }

    public float AddFlyEffect(EffectSprite flyCase, string flyImgName, string effectName, string audio, Vector3 from, Vector3 to, float duration = 0, float startDelay = 0, Action callback = null)
    {
        AnimParameter pars = new AnimParameter();
        pars.effectName = effectName;
        pars.imgName = flyImgName;
        pars.spriteAtlast = flyCase;
        pars.posFrom = from;
        pars.posTo = to;
        pars.duration = duration;
        pars.delay = startDelay;
        pars.callback = callback;
        pars.audio = audio;
        return AddFlyEffect(pars);
    }

    FlyEffectAnimationParameter GetFlyEffectParameters(string parameterName)
    {
        // Lookups are case-insensitive because OnCreate stores lowercase keys.
        if (m_animCurveMaps.ContainsKey(parameterName.ToLower()))
        {
            return m_animCurveMaps[parameterName.ToLower()];
        }
        else
        {
            // Unknown names fall back to the "default" preset, which must exist or this throws.
            return m_animCurveMaps["default"];
        }
    }

    public struct CollectWaittingAnim
    {
        public Vector3 posfrom;
        public Vector3 posto;
        public Vector3 scalefrom;
        public Vector3 scaleto;
        public string spname;
        public float duration;
        public Action aciton;
    }

    /// <summary>
    /// Returns the time, relative to start, at which the callback fires. It returns -1 only if the
    /// preset is null.
    /// </summary>
    public float AddFlyEffect(AnimParameter paras)
    {
        // The pooled flyer is taken before the preset is looked up.
        FlyEffectData data = GetFreeFlyEffect(paras.spriteAtlast, paras.imgName, null);
        FlyEffectAnimationParameter anim = GetFlyEffectParameters(paras.effectName);
        if (anim == null)
        {
            return -1;
        }
        // A duration of exactly 0 takes the preset flyDuration. Any other value, even a negative
        // one, is used as it is.
        float flyDuration = paras.duration;
        float dely = paras.delay;
        if (paras.duration == 0)
        {
            flyDuration = anim.flyDuration;
        }
        // As with duration, a delay of exactly 0 takes the preset flyDely.
        if (dely == 0)
        {
            dely = anim.flyDely;
        }
        // Example: preset flyDuration 0.6 and flyDely 0.2 give lifeTime 0.8, and the depth below
        // becomes 24.
        float lifeTime = flyDuration + dely;
        data.displayDelyTime = dely;
        data.trans.localPosition = paras.posFrom;
        // flyTweenerLifeTime records the preset flight time even when the caller overrides the
        // duration.
        data.flyTweenerLifeTime = anim.flyDuration;
        if (anim.useMoving)
        {
            data.sprite.gameObject.SetActive(true);
            data.sprite.alpha = 1;
            data.sprite.enabled = true;
            if (anim.flySize == Vector2.zero)
            {
                data.sprite.MakePixelPerfect();
            }
            else
            {
                data.sprite.width = (int)anim.flySize.x;
                data.sprite.height = (int)anim.flySize.y;
            }
            // Depth grows with total life (30 per second), so longer flights draw above shorter
            // ones. A 1.5 s flight gets depth 45.
            int depth = (int)(lifeTime * 30);
            if (data.sprite.depth != depth)
            {
                data.sprite.depth = depth;
            }

            data.finishedTweenerLifeTime = 0;
            data.sprite.spriteName = paras.imgName;
            // from and to are local positions under the template's parent. In XY curve mode the to
            // value is replaced below.
            data.posTweener.from = paras.posFrom;
            data.posTweener.to = paras.posTo;
            data.posTweener.duration = flyDuration;
            data.posTweener.animationCurve = anim.movingPos;
            data.posTweener.onFinished.Clear();
            if (anim.withCurveFly)
            {
                data.curvePosTweener.transform.localPosition = Vector3.zero;
                data.curvePosTweener.duration = flyDuration;
                data.curvePosTweener.animationCurve = anim.curvePos;
                // In Arc mode the child tween adds an offset that goes from zero to curvePosTo
                // along its own curve, bending the straight base path.
                if (anim.curveFlyCase == CurveFlyCase.Arc)
                {
                    data.curvePosTweener.from = Vector3.zero;
                    data.curvePosTweener.to = anim.curvePosTo;
                }
                else if (anim.curveFlyCase == CurveFlyCase.XY)
                {
                    // In XY mode the base tween moves only in x, and the child curve tween carries
                    // the y offset, so each axis follows its own curve.
                    data.posTweener.to = new Vector3(paras.posTo.x, paras.posFrom.y, 0);

                    data.curvePosTweener.from = Vector3.zero;
                    data.curvePosTweener.to = new Vector3(0, paras.posTo.y - paras.posFrom.y, 0);
                }
            }

            if (anim.trailing != null)
            {
                var trailingObj = GameObjectPool.Instance.Instantiate(anim.trailing, GameObjectPool.CacheLevel.Cache5min);
                if (GameObjectPool.Instance.IsCacheObject(trailingObj))
                {
                    List<ParticleSystem> particles = new List<ParticleSystem>();
                    UIToolkits.FindComponents(trailingObj.transform, particles);
                    foreach (var item in particles)
                    {
                        var tempEmissionModule = item.emission;
                        tempEmissionModule.enabled = true;
                    }
                }
                // The trail is parented to the sprite, so it moves, scales and rotates with the
                // flyer.
                trailingObj.transform.parent = data.sprite.transform;
                trailingObj.transform.localScale = Vector3.one;
                trailingObj.transform.localPosition = Vector3.zero;
                trailingObj.name = "trailing";
                trailingObj.gameObject.SetActive(true);
                if (anim.trailingDuration == 0)
                {
                    // A trailing effect lingers 1 s by default, so its particles can die out
                    // before removal.
                    data.effectWaitTime = 1;
                }
                else
                {
                    data.effectWaitTime = anim.trailingDuration;
                }
                data.trailing = trailingObj.transform;
                data.playingTrailing = true;
            }

            if (anim.useMovingScale)
            {
                // The scale duration is taken from the caller first, then from the preset
                // movingScaleDuration, then from the preset flyDuration. The last does not follow
                // a caller's duration override.
                if (paras.scaleDuration == 0)
                {
                    if (anim.movingScaleDuration == 0)
                    {
                        data.scaleTweener.duration = anim.flyDuration;
                    }
                    else
                    {
                        data.scaleTweener.duration = anim.movingScaleDuration;
                    }
                }
                else
                {
                    data.scaleTweener.duration = paras.scaleDuration;
                }
                data.scaleTweener.animationCurve = anim.movingScale;

                if (paras.scaleFrom == Vector3.zero)
                {
                    data.scaleTweener.from = anim.movingScaleFrom;
                }
                else
                {
                    data.scaleTweener.from = paras.scaleFrom;
                }
                if (paras.scaleTo == Vector3.zero)
                {
                    data.scaleTweener.to = anim.movingScaleTo;
                }
                else
                {
                    data.scaleTweener.to = paras.scaleTo;
                }
                data.scaleTweener.style = anim.movingScaleType;
                // The direction is forced forward because a pooled tweener may have been left
                // playing in reverse.
                data.scaleTweener.direction = AnimationOrTween.Direction.Forward;
                data.scaleTweener.ResetToBeginning();
                data.scaleTweener.PlayForward();
                data.scaleTweener.enabled = true;
            }
            if (anim.useMovingRatation)
            {
                // The rotation duration follows the same order as scale: caller, then preset
                // movingRotationDuration, then preset flyDuration.
                if (paras.roattionDuration == 0)
                {
                    if (anim.movingRotationDuration == 0)
                    {
                        data.rotationTweener.duration = anim.flyDuration;
                    }
                    else
                    {
                        data.rotationTweener.duration = anim.movingRotationDuration;
                    }
                }
                else
                {
                    data.rotationTweener.duration = paras.roattionDuration;
                }
                data.rotationTweener.animationCurve = anim.movingRatation;
                if (paras.rotationFrom == Vector3.zero)
                {
                    data.rotationTweener.from = anim.movingRotationFrom;
                }
                else
                {
                    data.rotationTweener.from = paras.rotationFrom;
                }
                if (paras.rotationTo == Vector3.zero)
                {
                    data.rotationTweener.to = anim.movingRotationTo;
                }
                else
                {
                    data.rotationTweener.to = paras.rotationTo;
                }
                data.rotationTweener.style = anim.movingRotationType;
                data.rotationTweener.direction = AnimationOrTween.Direction.Forward;
                data.rotationTweener.ResetToBeginning();
                data.rotationTweener.PlayForward();
                data.rotationTweener.enabled = true;
            }
            if (anim.useMovingAlpha)
            {
                // The alpha duration follows the same three-step order. An alpha of exactly 0 from
                // the caller counts as "use the preset".
                if (paras.alphaDuration == 0)
                {
                    if (anim.movingAlphaDuration == 0)
                    {
                        data.alphaTweener.duration = anim.flyDuration;
                    }
                    else
                    {
                        data.alphaTweener.duration = anim.movingAlphaDuration;
                    }
                }
                else
                {
                    data.alphaTweener.duration = paras.alphaDuration;
                }
                data.alphaTweener.animationCurve = anim.movingAlpha;

                if (paras.alphaFrom == 0)
                {
                    data.alphaTweener.from = anim.movingAlphaFrom;
                }
                else
                {
                    data.alphaTweener.from = paras.alphaFrom;
                }

                if (paras.alphaTo == 0)
                {
                    data.alphaTweener.to = anim.movingAlphaTo;
                }
                else
                {
                    data.alphaTweener.to = paras.alphaTo;
                }

                data.alphaTweener.style = anim.movingAlphaType;
                data.alphaTweener.direction = AnimationOrTween.Direction.Forward;
                data.alphaTweener.ResetToBeginning();
                data.alphaTweener.PlayForward();
                data.alphaTweener.enabled = true;
            }
            float finishedLongest = 0;
            float finishedDely = 0;
            if (anim.useFinishedScale || anim.useFinishedAlpha || anim.useFinishedRotation || anim.arrivedEffect != null)
            {
                // Finish tweens run when the position tween ends. Their longest delay plus
                // duration is added to lifeTime so the record outlives them.
                finishedLongest = Math.Max(anim.finishedAlphaDuration, anim.finishedScaleDuration);
                finishedLongest = Math.Max(finishedLongest, anim.finishedRotationDuration);
                finishedLongest = Math.Max(finishedLongest, anim.finishedRotationDuration);
                finishedDely = Math.Max(anim.finishedAlphaDely, anim.finishedScaleDely);
                finishedDely = Math.Max(finishedDely, anim.finishedRotationDely);
                // Example: lifeTime 0.8 with finish delays up to 0.1 and finish durations up to
                // 0.3 becomes 1.2.
                lifeTime = lifeTime + finishedDely + finishedLongest;
                if (anim.arrivedEffect != null)
                {
                    // The arrived effect lingers for at least arrivedDuration, or longer if the
                    // trail already asked for more.
                    data.effectWaitTime = Math.Max(anim.arrivedDuration, data.effectWaitTime);
                }
                data.finishedTweenerLifeTime = finishedLongest;
                // Set replaces any earlier handler. RemoveData clears onFinished when pooling so
                // the next user starts clean.
                EventDelegate.Set(data.posTweener.onFinished, delegate
                {
                    // The finish tweens are set to play once, even when the moving tweens used a
                    // looping style.
                    data.rotationTweener.style = UITweener.Style.Once;
                    data.scaleTweener.style = UITweener.Style.Once;
                    data.alphaTweener.style = UITweener.Style.Once;
                    if (anim.arrivedEffect != null)
                    {
                        // The arrived effect is created only when the position tween finishes.
                        // RemoveData returns it to the pool through data.arrivedEffect.
                        var arrivedObj = GameObjectPool.Instance.Instantiate(anim.arrivedEffect, GameObjectPool.CacheLevel.Cache5min);
                        if (GameObjectPool.Instance.IsCacheObject(arrivedObj))
                        {
                            List<ParticleSystem> particles = new List<ParticleSystem>();
                            UIToolkits.FindComponents(arrivedObj.transform, particles);
                            foreach (var item in particles)
                            {
                                var tempEmissionModule = item.emission;
                                tempEmissionModule.enabled = true;
                            }
                        }
                        arrivedObj.transform.parent = data.sprite.transform;
                        arrivedObj.transform.localScale = Vector3.one;
                        arrivedObj.transform.localPosition = Vector3.zero;
                        arrivedObj.name = "arrived";
                        arrivedObj.gameObject.SetActive(true);
                        data.arrivedEffect = arrivedObj.transform;
                    }
                    if (anim.useFinishedRotation)
                    {
                        data.rotationTweener.animationCurve = anim.finishedRotation;
                        data.rotationTweener.from = anim.finishedRotationFrom;
                        data.rotationTweener.to = anim.finishedRotationTo;
                        data.rotationTweener.duration = anim.finishedRotationDuration;
                        data.rotationTweener.delay = anim.finishedRotationDely;
                        data.rotationTweener.direction = AnimationOrTween.Direction.Forward;
                        data.rotationTweener.ResetToBeginning();
                        data.rotationTweener.PlayForward();
                        data.rotationTweener.enabled = true;
                    }
                    if (anim.useFinishedScale)
                    {
                        data.scaleTweener.animationCurve = anim.finishedScale;
                        data.scaleTweener.from = anim.finishedScaleFrom;
                        data.scaleTweener.to = anim.finishedScaleTo;
                        data.scaleTweener.duration = anim.finishedScaleDuration;
                        data.scaleTweener.delay = anim.finishedScaleDely;
                        data.scaleTweener.direction = AnimationOrTween.Direction.Forward;
                        data.scaleTweener.ResetToBeginning();
                        data.scaleTweener.PlayForward();
                        data.scaleTweener.enabled = true;
                    }
                    if (anim.useFinishedAlpha)
                    {
                        data.alphaTweener.animationCurve = anim.finishedAlpha;
                        data.alphaTweener.from = anim.finishedAlphaFrom;
                        data.alphaTweener.to = anim.finishedAlphaTo;
                        data.alphaTweener.duration = anim.finishedAlphaDuration;
                        data.alphaTweener.delay = anim.finishedAlphaDely;
                        data.alphaTweener.direction = AnimationOrTween.Direction.Forward;
                        data.alphaTweener.ResetToBeginning();
                        data.alphaTweener.PlayForward();
                        data.alphaTweener.enabled = true;
                    }
                });
            }

            // The position tween starts last, after the finish handler is attached, so the handler
            // is already in place when the tween completes.
            data.posTweener.direction = AnimationOrTween.Direction.Forward;
            data.posTweener.ResetToBeginning();
            data.posTweener.PlayForward();
            data.posTweener.enabled = true;
            if (anim.withCurveFly)
            {
                data.curvePosTweener.direction = AnimationOrTween.Direction.Forward;
                data.curvePosTweener.ResetToBeginning();
                data.curvePosTweener.PlayForward();
                data.curvePosTweener.enabled = true;
            }
            // The shadow copies the moving scale tween's settings as they stand here. It does not
            // follow the finish scale tween.
            if (!string.IsNullOrEmpty(anim.shadowImg))
            {
                data.shadow.gameObject.SetActive(true);
                data.shadow.enabled = true;
                data.shadow.spriteName = anim.shadowImg;
                if (anim.shadowSize != Vector2.zero)
                {
                    data.shadow.width = (int)anim.shadowSize.x;
                    data.shadow.height = (int)anim.shadowSize.y;
                }
                else
                {
                    data.shadow.width = data.sprite.width;
                    data.shadow.height = data.sprite.height;
                }
                data.shadow.transform.localPosition = Vector3.zero;
                // The shadow ends up at the preset offset, relative to its parent.
                data.shadow.transform.localPosition = anim.shadowOffSet;
                data.shadowScaleTweener.from = data.scaleTweener.from;
                data.shadowScaleTweener.to = data.scaleTweener.to;
                data.shadowScaleTweener.animationCurve = data.scaleTweener.animationCurve;
                data.shadowScaleTweener.duration = data.scaleTweener.duration;
                data.shadowScaleTweener.direction = AnimationOrTween.Direction.Forward;
                data.shadowScaleTweener.ResetToBeginning();
                data.shadowScaleTweener.PlayForward();
            }
        }
        else if (anim.useMovingObj)
        {
            if (anim.movingObj != null)
            {
                data.trans.localPosition = Vector3.zero;
                data.sprite.gameObject.SetActive(false);
                var movingCopy = UIToolkits.Instantiate(anim.movingObj);
                movingCopy.transform.parent = data.trans;
                movingCopy.transform.localScale = Vector3.one;
                movingCopy.transform.localPosition = Vector3.zero;
                movingCopy.transform.name = "movingObj";
                movingCopy.gameObject.SetActive(true);
                var tweenRep = movingCopy.GetComponent<ReplayTweener>();
                if (tweenRep == null)
                {
                    tweenRep = movingCopy.AddComponent<ReplayTweener>();
                }
                tweenRep.enabled = true;
                TweenPosition moveCell = null;
                var moveItem = UIToolkits.FindComponent<UISprite>(movingCopy.transform, "MoveItem");
                if (moveItem == null)
                {
                    throw new Exception(anim.movingObj.name + "找不到 MoveItem!");
                }
                // The moving prefab must have a TweenPosition on child 0. Its name (Move-XY,
                // Move-X or Move-Y) decides how the destination is split between it and a nested
                // tween on the other axis.
                moveCell = movingCopy.transform.GetChild(0).GetComponent<TweenPosition>();
                if (moveCell == null)
                {
                    throw new Exception(anim.movingObj.name + " 请保证 transform.GetChild(0) 可以获取到位移物件!");
                }
                // The prefab's movement child starts at posFrom. Its name decides which axes its
                // to value covers.
                moveCell.transform.localPosition = paras.posFrom;
                moveCell.from = paras.posFrom;
                if (moveCell.name == "Move-XY")
                {
                    moveCell.to = paras.posTo;
                }
                else if (moveCell.name == "Move-X")
                {
                    // Example: posTo (200,100) gives Move-X the target (200,0,0) and its nested
                    // Move-Y the target (0,100,0).
                    moveCell.to = new Vector3(paras.posTo.x, 0, 0);

                    var otherAxisCell = UI_Extensions.FindChild<TweenPosition>(moveCell.transform, "Move-Y");
                    if (otherAxisCell != null)
                    {
                        otherAxisCell.from = Vector3.zero;
                        otherAxisCell.to = new Vector3(0, paras.posTo.y, 0);
                    }
                }
                else if (moveCell.name == "Move-Y")
                {
                    moveCell.to = new Vector3(0, paras.posTo.y, 0);

                    var otherAxisCell = UI_Extensions.FindChild<TweenPosition>(moveCell.transform, "Move-X");
                    if (otherAxisCell != null)
                    {
                        otherAxisCell.from = Vector3.zero;
                        otherAxisCell.to = new Vector3(paras.posTo.x, 0, 0);
                    }
                }
                // An optional child named Target is placed at the destination.
                var target = UIToolkits.FindComponent<Transform>(movingCopy.transform, "Target");
                if (target != null)
                {
                    target.localPosition = paras.posTo;
                }
                moveItem.spriteName = paras.imgName;
                moveItem.enabled = true;
            }
            else
            {
                throw new Exception(anim.curveName + "没有挂载任何位移动画资源!");
            }
        }
        else
        {
            throw new Exception(anim.curveName + "没有勾选任何位移动画!");
        }
        data.effectSprite = paras.spriteAtlast;
        data.action = paras.callback;
        data.audioTime = anim.audioTime;
        data.audioName = anim.audioName;
        // Only the two on-UI types use system time, matching the clock Update picks for them.
        if (paras.spriteAtlast == EffectSprite.UISingleSpriteOnUI
            || paras.spriteAtlast == EffectSprite.UIBoardSpriteOnUI)
        {
            data.startTime = Timer.GetSysTimeSinceStartUp();
        }
        else
        {
            data.startTime = Timer.GetGameTimeSinceStartUp();
        }
        data.effectCase = EffectCase.TweenerFly;
        data.lifeTime = lifeTime;
        // Example: preset callbackTime 0.4 with a 0.2 delay fires at 0.6. Without a preset value
        // the callback fires at the full lifeTime.
        if (anim.callbackTime > 0)
        {
            data.callbackTime = anim.callbackTime + data.displayDelyTime;
        }
        else
        {
            data.callbackTime = lifeTime;
        }
        data.attractor = null;
        this.m_effectList.Add(data);
        // With a delay the object stays hidden until Update reaches displayDelyTime.
        data.trans.gameObject.SetActive(data.displayDelyTime == 0);
        // The returned time is counted from startTime and includes the delay, so callers can
        // schedule work to match the callback.
        return data.callbackTime;
    }

    public void AddFlyEffectWithScale(EffectSprite flyCase, string name, Vector2 posFrom, Vector2 posTo, Vector2 scaleFrom, Vector2 scaleTo, float fromAlhpa, float toAlpha, float duration, float startDelay = 0, Action callback = null)
    {
        // No preset is used here. Position, scale and alpha all run for the same duration after
        // the same delay.
        FlyEffectData data = GetFreeFlyEffect(flyCase, name, null);
        data.sprite.gameObject.SetActive(true);
        data.sprite.MakePixelPerfect();
        data.posTweener.from = posFrom;
        data.posTweener.to = posTo;
        data.posTweener.duration = duration;
        data.posTweener.delay = startDelay;
        // ResetToBeginning runs before PlayForward so the tween restarts cleanly, whatever state
        // the pooled tweener was left in.
        data.posTweener.ResetToBeginning();
        data.posTweener.PlayForward();
        data.scaleTweener.from = scaleFrom;
        data.scaleTweener.to = scaleTo;
        data.scaleTweener.duration = duration;
        data.scaleTweener.ResetToBeginning();
        data.scaleTweener.delay = startDelay;
        data.scaleTweener.PlayForward();
        data.alphaTweener.duration = duration;
        data.alphaTweener.from = fromAlhpa;
        data.alphaTweener.to = toAlpha;
        data.alphaTweener.delay = startDelay;
        data.alphaTweener.ResetToBeginning();
        data.alphaTweener.PlayForward();
        data.effectSprite = flyCase;
        data.action = callback;
        data.duration = duration;
        if (flyCase == EffectSprite.UISingleSpriteOnUI
            || flyCase == EffectSprite.UIBoardSpriteOnUI)
        {
            data.startTime = Timer.GetSysTimeSinceStartUp();
        }
        else
        {
            data.startTime = Timer.GetGameTimeSinceStartUp();
        }
        // Uses the TweenerFly path with no callbackTime set. The callback only runs from
        // RemoveData when lifeTime, the delay and the tween, ends.
        data.effectCase = EffectCase.TweenerFly;
        // Example: delay 0.2 and duration 0.5 give lifeTime 0.7, and the record is removed on the
        // first frame after that.
        data.lifeTime = startDelay + duration;
        data.attractor = null;
        this.m_effectList.Add(data);
    }

    public void AddFlyPartile(string name, Vector3 from, Vector3 to, float duration, Transform parant, float startDelay = 0, float lifeTime = 0, string audio = "")
    {
        FlyEffectData data = GetFreeFlyEffect(EffectSprite.Particle, name, parant);
        // Without a delay the particle plays at once. With one it stays inactive until Update
        // reaches startTime.
        if (startDelay == 0)
        {
            data.particle.gameObject.SetActive(true);
            data.particle.Play();
        }
        // A lifeTime of 0 takes the move duration, so by default the particle is removed 0.3 s
        // after it arrives.
        if (lifeTime == 0)
        {
            lifeTime = duration;
        }
        if (!string.IsNullOrEmpty(audio))
        {
            AudioController.Play(audio);
        }
        data.duration = duration;
        // With a delay the particle stays inactive, and the Straight branch of Update activates
        // and plays it once the start time is reached. The audio, however, plays at once.
        data.startTime = Timer.GetGameTimeSinceStartUp() + startDelay;
        data.start = from;
        data.end = to;
        data.lifeTime = lifeTime;
        // The 0.3 s linger is added after lifeTime, so trailing particles fade before the particle
        // returns to the pool.
        data.effectWaitTime = 0.3f;
        data.effectCase = EffectCase.Straight;
        this.m_effectList.Add(data);
    }

    public void AddFlyPartile(string name, Vector3 from, Vector3 to, float duration, Transform parant, Action callback)
    {
        FlyEffectData data = GetFreeFlyEffect(EffectSprite.Particle, name, parant);
        data.particle.gameObject.SetActive(true);
        data.particle.Play();
        data.duration = duration;
        data.startTime = Timer.GetGameTimeSinceStartUp();
        data.start = from;
        data.end = to;
        data.lifeTime = duration;
        // The callback is not run by the Straight branch. It runs from RemoveData once duration
        // plus 0.3 s has passed.
        data.action = callback;
        data.effectWaitTime = 0.3f;
        data.effectCase = EffectCase.Straight;
        // The start position is set here directly, whereas the other overload waits for Update's
        // first lerp step.
        data.particle.transform.localPosition = from;
        data.particle.transform.localScale = Vector3.one;
        this.m_effectList.Add(data);

    }

    /// <summary>
    /// Spawns several flyers from one UI object toward another; the count scales with addnum.
    /// Examples: addnum 5 gives 2 flyers, addnum 1 gives 1, addnum 250 gives 20 (capped at 20), and
    /// addnum 101 gives 10.
    /// </summary>
    public void PlayFlyEffectWithCount(Camera camera, Transform from, Transform to, int addnum, Action<int, int> callback, EffectCase moveCase, EffectSprite flyCase = EffectSprite.UIBoardSpriteOnUI)
    {
        // Both ends are converted to screen positions through the given camera, so the attractor
        // target and the start share one space.
        Vector2 fromPos = UIToolkits.GetUIObjectScreenPos(from, camera);
        int flyCount = 0;
        UISprite effectTarget = null;
        Vector2 toPos = Vector2.zero;
        toPos = UIToolkits.GetUIObjectScreenPos(to, camera);
        // to must carry a UISprite, because its spriteName is used as the flyer image.
        effectTarget = to.GetComponent<UISprite>();
        // Above 100 there is one flyer per ten units, capped at 20. At 100 or below there is one
        // per two units, with a minimum of one. Integer division truncates in both cases.
        if (addnum > 100)
        {
            flyCount = Math.Min(addnum / 10, 20);
        }
        else
        {
            flyCount = Math.Max(1, addnum / 2);
        }
        string spriteName = effectTarget.spriteName;
        // The screen half-width decides which way the flyers fan out.
        int halfWidth = BaseApplication.BaseSingleton.Width / 2;
        float startSpeedX = 0;
        float spread = 0;
        // On the right half of the screen the flyers start with positive x speed and fan leftward.
        // On the left half the sign is flipped so they fan rightward.
        if (fromPos.x > halfWidth)
        {
            // The starting x speed equals the screen x, so it grows the farther from the left edge
            // the source is. Update clamps the total speed to 600 units/s.
            startSpeedX = fromPos.x;
            spread = -500;
        }
        else
        {
            startSpeedX = -fromPos.x;
            spread = 500;
        }
        // The 500-unit sideways spread is divided evenly across the flyers. With 4 flyers starting
        // left of centre, the start x speeds are -fromPos.x plus 0, 125, 250 and 375.
        float speedStep = spread / flyCount;
        for (int i = 0; i < flyCount; i++)
        {
            // Each callback keeps its own flyer's index.
            int index = i + 1;
            // Each flyer gets its own attractor, so the random wait and start speed differ per
            // flyer.
            FlyAttractor attractor = new FlyAttractor();
            if (moveCase == EffectCase.Attractor)
            {
                attractor.attractor = toPos;
                attractor.attractorAcc = 400;
                attractor.gravity = 100;
                attractor.startTime = Time.realtimeSinceStartup;
                // Each flyer waits a random 0.2 to 0.4 seconds of real time before the pull
                // starts, so the flyers spread out.
                attractor.startAttractWaitTime = UnityEngine.Random.Range(0.2f, 0.4f);
                // The y speed starts at -100, so the flyers first drop before gravity and the pull
                // act.
                attractor.startSpeed = new Vector2(startSpeedX + i * speedStep, -100);
                AddFlyEffectWithAttractor(attractor, flyCase, spriteName, fromPos, () =>
                {
                    if (callback != null)
                    {
                        // The callback gets the total flyer count and this flyer's 1-based index.
                        callback(flyCount, index);
                    }
                    if (effectTarget == null)
                    {
                        return;
                    }
                    Animation anim = effectTarget.GetComponent<Animation>();
                    if (anim != null)
                    {
                        // Rewind then Play restarts the target's Animation from the beginning on
                        // each arrival.
                        anim.Rewind();
                        anim.Play();
                    }
                }, 1);
            }
            else if (moveCase == EffectCase.AttractorReverse)
            {
                // Reverse flyers start moving up at 200, or 300 when starting on the right half,
                // before the pull brings them down onto the target.
                float startSpeedY = 200;
                if (fromPos.x > halfWidth)
                {
                    startSpeedY = 300;
                }
                attractor.attractor = toPos;
                attractor.attractorAcc = 500;
                attractor.gravity = 100;
                attractor.startTime = Time.realtimeSinceStartup;
                attractor.startAttractWaitTime = UnityEngine.Random.Range(0.2f, 0.4f);
                // With int arguments Unity's Random.Range excludes the maximum, so the x speed is
                // a whole number from -150 to 149.
                attractor.startSpeed = new Vector2(UnityEngine.Random.Range(-150, 150),
                                                   startSpeedY);

                AddFlyEffectWithAttractorReverse(attractor, flyCase, spriteName, fromPos, () =>
                {
                    if (callback != null)
                    {
                        callback(flyCount, index);
                    }
                    if (effectTarget == null)
                    {
                        return;
                    }
                    Animation anim = effectTarget.GetComponent<Animation>();
                    if (anim != null)
                    {
                        anim.Rewind();
                        anim.Play();

                    }
                }, false);
            }
        }
    }

    /// <summary>
    /// Returns the angle in degrees of the vector (from - to), measured from the +x axis and
    /// shifted by +90. Example: from (0,1) and to (0,0) give 90 + 90 = 180.
    /// </summary>
    public float angle_360(Vector3 from, Vector3 to)
    {
        float x = from.x - to.x;
        float y = from.y - to.y;
        // length is 0 when from equals to, which makes the division below produce NaN.
        float length = Mathf.Sqrt(Mathf.Pow(x, 2) + Mathf.Pow(y, 2));
        float cos = x / length;
        // Example: from (1,0) to (0,0) gives cos 1 and radians 0. The division below then gives
        // 180 / infinity = 0, and the method returns 90.
        float radians = Mathf.Acos(cos);
        // This is the same as radians * 180 / PI, written as a division.
        float degrees = 180 / (Mathf.PI / radians);
        // When from equals to, length is 0 and the result is NaN, so it falls back to 0 degrees.
        if (Single.IsNaN(degrees))
            degrees = 0;
        // Acos only covers 0 to 180, so a negative y mirrors the angle to get the full circle. y
        // == 0 with x < 0 is set to 180 explicitly.
        if (y < 0)
            degrees = -degrees;
        else if (y == 0 && x < 0)
            degrees = 180;
        // Example: from (0,-1) to (0,0) gives 90 degrees, mirrored to -90 because y < 0, and
        // returns 0.
        return (degrees + 90);
    }

}
