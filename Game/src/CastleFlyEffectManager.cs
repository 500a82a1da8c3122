/*
 * Moves sprite and particle effects from a start point toward a target: each flight first drifts
 * under a gravity push that fades over a set wait, then is damped and pulled toward the target
 * until it passes it. Callers take a CastleFlyAttractor from a getter, fill in its positions, and
 * pass it to AddFlyEffectWithAttractor or AddFlyPartileWithAttractor. Update must run every frame
 * to move flights and release finished ones. Finished records, sprites and particle systems go
 * back into free lists and a name-keyed particle pool that the Add methods draw from.
 * InitSingleton must run before any effect is created, because it finds the parents and sprite
 * templates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class CastleFlyEffectManager : SingletonClass<CastleFlyEffectManager> {
    //飞行中的效果
    private List<FlyEffectData> m_effectList = new List<FlyEffectData>();
    //空闲的UIlayout/flypanel中的effect
    private List<FlyEffectData> m_freeSpriteEffectList = new List<FlyEffectData>();
    //空闲的particle effect
    private List<FlyEffectData> m_freePartileEffectList = new List<FlyEffectData>();

    /// <summary>
    /// Particle records that have reached their target with emission turned off. Update returns
    /// each one to the pools once Timer game time passes its m_waitForEnd, so the particles already
    /// emitted can fade first.
    /// </summary>
    private List<FlyEffectData> m_waitToRemoveParticle = new List<FlyEffectData>();

    /// <summary>
    /// One-off particles from AddPartileNoBuffer, which are never pooled. Update destroys each
    /// one's GameObject once its ParticleSystem reports stopped.
    /// </summary>
    private List<DelayParticle> m_particleListNoBuffer = new List<DelayParticle>();

    /// <summary>
    /// Templates found under FlyPanel by InitSingleton. GameElemSprite flights are cloned from the
    /// first and parented to FlyPanel; other sprite kinds are cloned from the second and parented
    /// to OverLayWindow.
    /// </summary>
    private UISprite m_gameElemSprite;
    private UISprite m_uiSingleSprite;

    /// <summary>
    /// These assets are loaded once in the constructor, and every getter at the end converts one of
    /// them into the attractor object a flight uses.
    /// </summary>
    private CastleFlyEffectAttractor m_collectAttractor;
    private CastleFlyEffectAttractor m_collectFallAttractor;
    private CastleFlyEffectAttractor m_engergyGetAttractor;
    private CastleFlyEffectAttractor m_engergyFullAttractor;
    private CastleFlyEffectAttractor m_hudflyAttractor;
    private CastleFlyEffectAttractor m_missionStarAttractor;
  
    public const float Resistance = 2.0f;

    /// <summary>
    /// Inactive particle systems pooled by prefab name under Effects/. AddParticleToFreeList and
    /// RemoveData fill it, and GetAPartile takes from the front.
    /// </summary>
    private Dictionary<string, List<ParticleSystem>> m_freeParticleMap = new Dictionary<string, List<ParticleSystem>>();

    /// <summary>
    /// Inactive objects pooled by prefab name for AddNewEffect. An object handed out moves to
    /// m_newEffectList and does not come back here; RemoveAll destroys it.
    /// </summary>
    public Dictionary<string, List<NewEffect>> m_freeNewEffects = new Dictionary<string, List<NewEffect>>();
    public List<NewEffect> m_newEffectList = new List<NewEffect>();

    /// <summary>
    /// State of one flight. trans is the transform of whichever of sprite or particle is in use,
    /// and Update moves it. effectCase picks the removal path, and action runs at most once when
    /// the flight ends.
    /// </summary>
    public class FlyEffectData {
        public UISprite sprite;
        public ParticleSystem particle;
        public string partileName;

        public EffectSprite effectCase;
        public float m_waitForEnd;
        public Vector2 curSpeed;
        public Action action;
        public float startTime;

        public Transform trans;
        public EffectCase moveCase;
        public CastleFlyAttractor attractor;
    }

    /// <summary>
    /// Motion settings for one flight, in local coordinates of the moved transform's parent.
    /// startTime plus startAttractWaitTime, compared with realtimeSinceStartup, splits the flight
    /// into a gravity phase and an attraction phase. resistance is the fraction of speed lost per
    /// second in the attraction phase.
    /// </summary>
    public class CastleFlyAttractor {
        public float attractorAcc;
        public Vector2 attractorPos;
        public Vector2 fromPos;
        public float startAttractWaitTime;
        public Vector2 gravity;
        public float startTime;
        public Vector2 startSpeed;
        public Vector3 scale;
        public float resistance;
    }

    public class NewEffect {
        public string name;
        public GameObject obj;
    }

	public CastleFlyEffectManager() {
        m_collectAttractor = Resources.Load<CastleFlyEffectAttractor>("Attractor/Collect");
        m_collectFallAttractor = Resources.Load<CastleFlyEffectAttractor>("Attractor/CollectFall");
        m_engergyGetAttractor = Resources.Load<CastleFlyEffectAttractor>("Attractor/EnergyGet");
        m_engergyFullAttractor = Resources.Load<CastleFlyEffectAttractor>("Attractor/EnergyFull");
        m_hudflyAttractor = Resources.Load<CastleFlyEffectAttractor>("Attractor/HudFlyEffect");
        m_missionStarAttractor = Resources.Load<CastleFlyEffectAttractor>("Attractor/MissionStar");
    }

    public int GetFlyingEffectCount() {
        return m_effectList.Count;
    }

    private Transform m_flyPanel;
    private Transform m_overlayWindow;
    public Transform FlyPanel {
        get {
            return m_flyPanel;
        }
    }

    /// <summary>
    /// The overlay window is looked up under UI anchor index 1. Particles and non-game-element
    /// sprites are parented to it, so this must run before the first flight or pool fill.
    /// </summary>
    public void InitSingleton() {
        m_flyPanel = GameState.Instance.GameArea.transform.parent.FindChild("FlyPanel");
        m_overlayWindow = UIWindowManager.Singleton.UIAnchorObject[1].transform.FindChild("OverLayWindow");
        m_gameElemSprite = m_flyPanel.FindChild<UISprite>("FlyObj/UIGameElement");
        m_uiSingleSprite = m_flyPanel.FindChild<UISprite>("FlyObj/UISingle");
    }
     

    public void Update() {
        //飞行动态效果
        for (int i = m_effectList.Count - 1; i >= 0; i--) {
            FlyEffectData data = m_effectList[i];
            if (data.moveCase == EffectCase.Attractor) {
                Vector2 pos = new Vector2(data.trans.localPosition.x, data.trans.localPosition.y);
                if (Time.realtimeSinceStartup > (data.attractor.startTime + data.attractor.startAttractWaitTime)) {
                    // Damping runs per frame. With resistance 2 and deltaTime 0.02, speed is
                    // multiplied by 0.96.
                    data.curSpeed *= 1.0f - Time.deltaTime * data.attractor.resistance;

                    // Pull factor c is 1.5 at 1500 units or more from the target. Closer in it is
                    // (1500 - distance) / 300, so it is near 0 just inside 1500, 3 at 600 units
                    // and 5 at the target.
                    float c = 1.5f;
                    if ((data.attractor.attractorPos - pos).magnitude < 1500) {
                        c = (1500 - (data.attractor.attractorPos - pos).magnitude) / 300f;
                    }
                    data.curSpeed += (data.attractor.attractorPos - pos).normalized * c * data.attractor.attractorAcc * Time.deltaTime * 2;
                } else {
                    // The gravity weight falls linearly from 1 at startTime to 0 when attraction
                    // begins. For example, halfway through a 1 s wait the speed loses gravity *
                    // 0.5 * deltaTime * 3. This division by startAttractWaitTime is why the Add
                    // methods log an error when that value is near zero.
                    data.curSpeed -= data.attractor.gravity * (((data.attractor.startTime + data.attractor.startAttractWaitTime) - Time.realtimeSinceStartup) / data.attractor.startAttractWaitTime) * Time.deltaTime * 3;
                }
                // Speed is capped at 600. The position then advances by speed times deltaTime
                // times 2, so a flight covers at most 1200 units per second.
                if (data.curSpeed.magnitude > 600) {
                    data.curSpeed = data.curSpeed.normalized * 600;
                }
                data.trans.localPosition = new Vector3(data.trans.localPosition.x + data.curSpeed.x * Time.deltaTime * 2, data.trans.localPosition.y + data.curSpeed.y * Time.deltaTime * 2, data.trans.localPosition.z);

                pos = new Vector2(data.trans.localPosition.x, data.trans.localPosition.y);

                // The flight ends when the effect passes the target's x on the far side from
                // fromPos. If attractorPos.x equals fromPos.x, it ends when it passes the target's
                // y on the far side from fromPos instead.
                if (data.attractor.attractorPos.x < data.attractor.fromPos.x && pos.x < data.attractor.attractorPos.x ||
                    data.attractor.attractorPos.x > data.attractor.fromPos.x && pos.x > data.attractor.attractorPos.x ||
                    data.attractor.attractorPos.x == data.attractor.fromPos.x && (data.attractor.attractorPos.y < data.attractor.fromPos.y) == (pos.y < data.attractor.attractorPos.y)) {
                    // A particle arrives through AddWaitRemoveParticle, which fires the action now
                    // and frees the record two seconds later. A sprite goes straight to
                    // RemoveData, which fires the action and frees the record at once.
                    if (data.effectCase == EffectSprite.Particle) {
                        AddWaitRemoveParticle(data);
                    } else {
                        RemoveData(data);
                    }
                    m_effectList.RemoveAt(i);
                }
            }
        }

        for (int i = m_waitToRemoveParticle.Count - 1; i >= 0; i--) {
            FlyEffectData data = m_waitToRemoveParticle[i];
            // The m_waitForEnd > 0 test skips records that RemoveData has already freed. This
            // timer is Timer game time, unlike the realtime clock used for flight phases.
            if (data.m_waitForEnd > 0 && Timer.GetGameTimeSinceStartUp() > data.m_waitForEnd) {
                data.m_waitForEnd = 0;
                RemoveData(data);
                m_waitToRemoveParticle.RemoveAt(i);
            }
        }

        for (int i = m_particleListNoBuffer.Count - 1; i >= 0; i--) {
            DelayParticle delayPar = m_particleListNoBuffer[i];
            if (delayPar.par.isStopped) {
                UnityEngine.Object.Destroy(delayPar.par.gameObject);
                m_particleListNoBuffer.RemoveAt(i);
            }
        }
    }

	/// <summary>
	/// The particle is snapped to the exact target and its emission stopped, so its trail settles
	/// there. The action is cleared before it runs, so the later RemoveData does not run it a
	/// second time.
	/// </summary>
	private void AddWaitRemoveParticle(FlyEffectData data) {
        data.trans.localPosition = new Vector3(data.attractor.attractorPos.x, data.attractor.attractorPos.y);
        data.m_waitForEnd = Timer.GetGameTimeSinceStartUp() + 2;
        SetEmission(data.particle, false);
        if (data.action != null) {
            Action act = data.action;
            data.action = null;
            act();
        }
		m_waitToRemoveParticle.Add(data);
	}

    /// <summary>
    /// For a particle record, the record goes to m_freePartileEffectList and its system goes into
    /// m_freeParticleMap under partileName; the record then holds no particle, and reuse fetches
    /// one by name. A GameElemSprite sprite is hidden and pooled along with its record. Any other
    /// sprite is destroyed and its record dropped.
    /// </summary>
    private void RemoveData(FlyEffectData data) {
        data.startTime = 0;
        if (data.particle != null) {
            m_freePartileEffectList.Add(data);

            data.particle.Stop();
            data.particle.gameObject.SetActive(false);
            m_freeParticleMap[data.partileName].Add(data.particle);
            data.particle = null;
        } else if(data.sprite != null ) {
            if (data.effectCase == EffectSprite.GameElemSprite) {
                data.sprite.gameObject.SetActive(false);
                m_freeSpriteEffectList.Add(data);
            } else {
                UnityEngine.Object.Destroy(data.sprite.gameObject);
            }
        }

        // The action is cleared before it is invoked, so a callback that frees the same record
        // again cannot fire it twice.
        if (data.action != null) {
            Action act = data.action;
            data.action = null;
            act();
        }
    }

    /// <summary>
    /// Spawns an unpooled particle under trans at (x, -y, -200), so the y input is negated. Update
    /// destroys it once it stops.
    /// </summary>
    public ParticleSystem AddPartileNoBuffer(string name, int x, int y, Transform trans) {
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("Effects/" + name) as GameObject);
        ParticleSystem par = obj.GetComponent<ParticleSystem>();
        if (par == null) {
            return null;
        }
        ParticleSystem.EmissionModule module = par.emission;
        module.enabled = true;
        par.gameObject.SetActive(true);
        par.Play();

        float z = -200f;
        par.transform.parent = trans;
        par.transform.localPosition = new Vector3(x, -y, z);
        par.transform.localScale = Vector3.one;

        DelayParticle delayPar = new DelayParticle();
        delayPar.name = name;
        delayPar.par = par;
        delayPar.par.gameObject.SetActive(true);
        delayPar.par.Play();
        delayPar.startTime = 0;
        m_particleListNoBuffer.Add(delayPar);
        return par;
    }

    /// <summary>
    /// The sprite is set to 66x66 and scaled by the block scale with z scale 0. Its starting speed
    /// is copied from the attractor.
    /// </summary>
    public void AddFlyEffectWithAttractor(CastleFlyAttractor attractor, EffectSprite flyEffectCase, string name, Action action) {
        // This only logs and the flight is still added. The gravity phase in Update divides by
        // this value.
        if (attractor.startAttractWaitTime < 0.001f) {
            Debug.LogError("startAttractWaitTime == 0");
        }
        FlyEffectData data = GetFreeFlyEffect(flyEffectCase, name);

        data.sprite.gameObject.SetActive(true);
        data.sprite.width = 66;
        data.sprite.height = 66;
        data.sprite.transform.localPosition = new Vector3(attractor.fromPos.x, attractor.fromPos.y, 0);
        data.sprite.transform.localScale = new Vector3(GameLogic.Singleton.BlockScaleX, GameLogic.Singleton.BlockScaleY, 0f);
        data.attractor = attractor;
        data.curSpeed = attractor.startSpeed;
        data.action = action;
        data.moveCase = EffectCase.Attractor;
        m_effectList.Add(data);
    }

    public void AddFlyPartileWithAttractor(CastleFlyAttractor attractor, string name, Action action) {
        if (attractor.startAttractWaitTime < 0.001f) {
            Debug.LogError("startAttractWaitTime == 0");
        }
        FlyEffectData data = GetFreeFlyEffect(EffectSprite.Particle, name);
        data.particle.gameObject.SetActive(true);
        // Emission is turned on for the whole hierarchy, because the previous flight of a reused
        // particle switched it off in AddWaitRemoveParticle.
        SetEmission(data.particle, true);
        data.particle.transform.localScale = Vector3.one;
        data.particle.transform.localPosition = new Vector3(attractor.fromPos.x, attractor.fromPos.y, 0);
        data.attractor = attractor;
        data.curSpeed = attractor.startSpeed;
        data.action = action;
        data.moveCase = EffectCase.Attractor;
        m_effectList.Add(data);
    }

    /// <summary>
    /// Pre-creates pooled particles so GetAPartile avoids loading at runtime. It does nothing in
    /// low-memory mode. Every child system's start size and speed is multiplied by Factor3D once at
    /// creation, and reuse keeps that scaling.
    /// </summary>
    public void AddParticleToFreeList(string name, Transform trans, int count, bool resetScale = false) {
        if (GlobalVars.LowMemMode) {
            return;
        }
        if (!m_freeParticleMap.ContainsKey(name)) {
            m_freeParticleMap.Add(name, new List<ParticleSystem>());
        }
        List<ParticleSystem> list = m_freeParticleMap[name];
        int addCount = 0;
        // Only the shortfall is created. With 3 pooled and count 5, it adds 2; with 6 pooled and
        // count 5, it adds none.
        if (list.Count < count) {
            addCount = count - list.Count;
        }
        if (addCount == 0) {
            return;
        }
        GameObject obj = null;
        ParticleSystem par = null;
        UnityEngine.Object prefab = Resources.Load("Effects/" + name);
        for (int i = 0; i < addCount; ++i) {
            obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
            obj.transform.parent = trans;
            if (resetScale) {
                obj.transform.localScale = Vector3.one;
            }
            ParticleSystem[] childs = obj.GetComponentsInChildren<ParticleSystem>();
            for (int k = 0; k < childs.Length; ++k) {
                ParticleSystem p = childs[k];
                p.startSize *= BaseApplication.BaseSingleton.Factor3D;
                p.startSpeed *= BaseApplication.BaseSingleton.Factor3D;
            }
            par = obj.GetComponent<ParticleSystem>();

            par.Stop(true);
            obj.SetActive(false);
            list.Add(par);
        }
    }

    /// <summary>
    /// Particle records are reused from the end of their list and get a fresh particle by name.
    /// GameElemSprite records are reused from the front and get the new sprite name. Any other case
    /// builds a new record, so sprites of other kinds are cloned every time.
    /// </summary>
    private FlyEffectData GetFreeFlyEffect(EffectSprite flyCase, string name) {
        if (flyCase == EffectSprite.Particle ) {
            if (m_freePartileEffectList.Count != 0) {
                FlyEffectData data = m_freePartileEffectList[m_freePartileEffectList.Count - 1];
                data.action = null;
                m_freePartileEffectList.RemoveAt(m_freePartileEffectList.Count - 1);
                data.particle = GetAPartile(name);
                data.trans = data.particle.transform;
                data.partileName = name;
                return data;
            }
        } else if(flyCase == EffectSprite.GameElemSprite) {
            if (m_freeSpriteEffectList.Count > 0) {
                FlyEffectData data = m_freeSpriteEffectList[0];
                data.action = null;
                m_freeSpriteEffectList.RemoveAt(0);
                data.sprite.spriteName = name;
                return data;
            }
        }
        FlyEffectData newData = new FlyEffectData();
        if (flyCase == EffectSprite.Particle ) {
            newData.particle = GetAPartile(name);
            newData.trans = newData.particle.transform;
            newData.partileName = name;
            // A new particle record also has its scale reset. Its parent, the overlay window, was
            // set by GetAPartile.
            newData.trans.localScale = Vector3.one;
        } else {
            GameObject newObj;
            if (flyCase == EffectSprite.GameElemSprite) {
                newObj = UnityEngine.Object.Instantiate(m_gameElemSprite.gameObject);
                newObj.transform.parent = m_flyPanel;
                
            } else {
                newObj = UnityEngine.Object.Instantiate(m_uiSingleSprite.gameObject);
                newObj.transform.parent = m_overlayWindow;
            }
            newObj.transform.localScale = Vector3.one;
            newData.sprite = newObj.GetComponent<UISprite>();
            newData.sprite.spriteName = name;
            newData.trans = newData.sprite.transform;
        }
        newData.effectCase = flyCase;

        return newData;
    }

    /// <summary>
    /// Takes the first pooled system for this name and moves it under the overlay window. If none
    /// is pooled, it loads and scales the prefab the same way as AddParticleToFreeList, and returns
    /// null when the prefab is missing. The returned object is inactive in both paths, so the
    /// caller activates it.
    /// </summary>
    public ParticleSystem GetAPartile(string name) {
        if (!m_freeParticleMap.ContainsKey(name)) {
            m_freeParticleMap.Add(name, new List<ParticleSystem>());
        }
        GameObject newObj = null;
        ParticleSystem par = null;
        List<ParticleSystem> list = m_freeParticleMap[name];
        if (list.Count > 0) {
            par = list[0];
            par.Stop(true);
            newObj = list[0].gameObject;
            newObj.transform.parent = m_overlayWindow;
            list.RemoveAt(0);
        } else {
            UnityEngine.Object prefab = Resources.Load("Effects/" + name);
            Debug.Log("Load Effect " + name + " In Runtime, will case lag!!!!!");
            if(prefab == null) {
                Debug.LogError("缺少效果:" + name);
                return null;
            }
            newObj = UnityEngine.Object.Instantiate(prefab) as GameObject;
            newObj.transform.parent = m_overlayWindow;
            par = newObj.GetComponent<ParticleSystem>();
            ParticleSystem[] childs = newObj.GetComponentsInChildren<ParticleSystem>();
           
            for (int i = 0; i < childs.Length; ++i) {
                ParticleSystem p = childs[i];
                p.Stop();
                p.startSize *= BaseApplication.BaseSingleton.Factor3D;
                p.startSpeed *= BaseApplication.BaseSingleton.Factor3D;
            }
            newObj.SetActive(false);
        }
        return par;
    }

    /// <summary>
    /// Tops the pool up to num entries. The first new object is loaded under parent, and the rest
    /// are cloned from it with the loop index added to the name. When the pool already holds num or
    /// more, addNums is zero or negative and nothing is added.
    /// </summary>
    public void AddFreeNewEffect(string name, Transform parent, int num) {
        if (!m_freeNewEffects.ContainsKey(name)) {
            m_freeNewEffects.Add(name, new List<NewEffect>());
        }
        List<NewEffect> list = m_freeNewEffects[name];
        int addNums = num - list.Count;
        GameObject firstInstance = null;
        for (int i = 0; i < addNums; ++i) {
            GameObject instance = null;
            if (i == 0) {
                firstInstance =  Util.LoadPrefabAtParent("Effects/" + name, parent);
                firstInstance.SetActive(false);
                instance = firstInstance;
            } else {
                instance = UnityEngine.Object.Instantiate(firstInstance);
                instance.name = firstInstance.name + i;
                instance.transform.parent = firstInstance.transform.parent;
                instance.transform.localPosition = UnityEngine.Vector3.zero;
                instance.transform.localScale = Vector3.one;
            }

            instance.SetActive(false);
            NewEffect newEffect = new NewEffect();
            newEffect.name = name;
            newEffect.obj = instance;
            list.Add(newEffect);
        }
    }

    /// <summary>
    /// parent is only used when the pool for this name is empty, and one object is then created.
    /// The effect is taken from the front of the pool, placed at local (x, y, 0), and tracked for
    /// RemoveAll.
    /// </summary>
    public NewEffect AddNewEffect(string name, Transform parent, float x, float y) {
        if(!m_freeNewEffects.ContainsKey(name) || m_freeNewEffects[name].Count <= 0) {
            AddFreeNewEffect(name, parent, 1);
        }
        List<NewEffect> list = m_freeNewEffects[name];
        NewEffect effect = list[0];
        list.RemoveAt(0);

        effect.obj.SetActive(true);
        effect.obj.transform.localPosition = new Vector3(x, y);
        m_newEffectList.Add(effect);
        return effect;
    }

    /// <summary>
    /// Recurses through direct children. A child without a ParticleSystem makes the recursive call
    /// return at once, so systems below it are left unchanged.
    /// </summary>
    private void SetEmission(ParticleSystem ps, bool enabled) {
        if (ps == null) return;
        ParticleSystem.EmissionModule module = ps.emission;
        module.enabled = enabled;
        for (int i = 0; i < ps.transform.childCount; ++i) {
            ParticleSystem childPar = ps.transform.GetChild(i).GetComponent<ParticleSystem>();
            SetEmission(childPar, enabled);
        }
    }

    /// <summary>
    /// Actions are cleared first, so no callbacks fire on a forced removal. Particles go straight
    /// back to the pool with no fade wait, and new effects are destroyed rather than returned to
    /// their pool.
    /// </summary>
    public void RemoveAll() { 
        for (int i = m_effectList.Count - 1; i >= 0; i--) {
            m_effectList[i].action = null;
            RemoveData(m_effectList[i]);
        }
        m_effectList.Clear();

        for (int i = m_waitToRemoveParticle.Count - 1; i >= 0; i--) {
            m_waitToRemoveParticle[i].action = null;
            RemoveData(m_waitToRemoveParticle[i]);
        }
        m_waitToRemoveParticle.Clear();


        for (int i = 0; i < m_newEffectList.Count; ++i) { 
            UnityEngine.GameObject.Destroy(m_newEffectList[i].obj);
        }
        m_newEffectList.Clear();
    }

    public CastleFlyAttractor GetCollectAttractor() {
        return m_collectAttractor.ToCastleAttractor();
    }

    public CastleFlyAttractor GetCollectFallAttractor() {
        return m_collectFallAttractor.ToCastleAttractor();
    }

    public CastleFlyAttractor GetEnergyGetAttractor() {
        return m_engergyGetAttractor.ToCastleAttractor();
    }

    public CastleFlyAttractor GetEnergyFullAttractor() {
        return m_engergyFullAttractor.ToCastleAttractor();
    }

    /// <summary>
    /// The HUD and mission-star getters use ToAttractor and return FlyAttractor, not the
    /// CastleFlyAttractor that the Add methods take.
    /// </summary>
    public FlyAttractor GetHudFlyAttractor() {
        return m_hudflyAttractor.ToAttractor();
    }

    public FlyAttractor GetMissionStarAttractor() {
        return m_missionStarAttractor.ToAttractor();
    }
}
