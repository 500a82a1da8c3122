/*
 * Drives a 3D role model that is loaded as a separate render target. Awake loads the target, finds
 * its "Role" transform, animator and bone table, and picks the low- or high-performance shadow.
 * LookAt turns the model with a yaw tween along the shorter arc. LoadItem and LoadEffect
 * instantiate prefabs onto bones looked up by name, and DestroyAllItems removes them again. The
 * shadow follows the render target parent each frame and is shown, hidden and destroyed together
 * with the role.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoleController3D : RoleController
{
    [HideInInspector]
    public PlayMakerFSM idleFsm;

    [System.NonSerialized]
    public Transform renderTargetParent;

    [System.NonSerialized]
    public Dictionary<string, GameObject> roleBonesRef = new Dictionary<string, GameObject>();

    public Transform shadow;

    public PrefabRef prefabRef;

    public Transform lowPerformanceShadow;
    public Transform highPerformanceShadow;

    protected GameObject idlePrefab;

    private Transform m_roleTransform;

    protected TweenRotation m_rotation;

    public GameObject RenderTargetGameObject
    {
        get
        {
            // m_roleTransform is the direct child named "Role" of the loaded render target, so its
            // parent is that render target. This is valid only after Awake has run.
            return m_roleTransform.parent.gameObject;
        }
    }

    [HideInInspector]
    public bool IdleFsmEnable
    {
        get { return idleFsm != null; }
        set
        {
            if (value && idleFsm == null)
            {
                LoadIdleFsm();
            }
            if (!value && idleFsm != null)
            {
                GameObject.Destroy(idleFsm.gameObject);
                idleFsm = null;
            }
            SingletonClass<RoleLog>.Singleton.AddLog(gameObject.name, "IdleFsmEnable " + value);
        }
    }
    
    protected override void Awake()
    {
        base.Awake();
        // Must run before the rotation lookup below, because it assigns m_roleTransform.
        InitRenderTarget();

        m_rotation = m_roleTransform.GetComponent<TweenRotation>();
        if (m_rotation != null)
        {
            // Kept off so the tween does not play on its own; LookAt configures and enables it for
            // each turn.
            m_rotation.enabled = false;
        }

        if (CastleEnviroment.Instance.LowPerformance)
        {
            lowPerformanceShadow.gameObject.SetActive(true);
            highPerformanceShadow.gameObject.SetActive(false);
        }
        else
        {
            lowPerformanceShadow.gameObject.SetActive(false);
            highPerformanceShadow.gameObject.SetActive(true);
        }
    }

    protected void OnDestroy()
    {
        // Removes the render target and the shadow along with the role.
        Destroy(m_roleTransform.parent.gameObject);
        if (shadow != null)
        {
            Destroy(shadow.gameObject);
        }
    }

    private void Update()
    {
        base.Update();
        if (shadow != null)
        {
            // Keeps the shadow under the render target parent every frame.
            shadow.position = renderTargetParent.transform.position;
        }
    }

    protected virtual void InitRenderTarget()
    {
        _InitRenderTarget(prefabRef.LoadAtRenderTarget());
    }

    protected void _InitRenderTarget(GameObject renderTarget)
    {
        // FindChild looks up a direct child, so the target needs a child named exactly "Role"
        // whose first child carries the Animator.
        m_roleTransform = renderTarget.transform.FindChild("Role");
        m_animator = m_roleTransform.GetChild(0).gameObject.GetComponent<Animator>();
        renderTargetParent = transform.FindChild("RenderTargetParent");

        RoleBonesRef bones = m_roleTransform.gameObject.GetComponent<RoleBonesRef>();
        if (bones != null)
        {
            for(int i = 0; i < bones.bonesRef.Length; i ++)
            {
                // The key is the bone name without its first six characters. Dictionary.Add throws
                // if two bones give the same key.
                string boneKey = bones.bonesRef[i].name.Substring(6);
                roleBonesRef.Add(boneKey, bones.bonesRef[i].gameObject);
            }
        }
    }

    public override void LookAt(Vector2 lookDir)
    {
        base.LookAt(lookDir);

        // The direction's x and y are swapped into world z and x, then offset by the model's
        // position so LookAt gets a world point.
        Vector3 lookTarget = new Vector3(lookDir.y, 0, lookDir.x);
        lookTarget += m_roleTransform.position;
        if (m_rotation != null)
        {
            // LookAt snaps the model, so the old and new yaws are read here; the snap can then be
            // undone and replayed as a tween.
            Vector3 oldAngle = m_roleTransform.localRotation.eulerAngles;
            m_roleTransform.LookAt(lookTarget);
            Vector3 newAngle = m_roleTransform.localRotation.eulerAngles;

            float oldYaw = oldAngle.y;
            float newYaw = newAngle.y;
            while (oldYaw < 0) oldYaw += 360;
            while (newYaw < 0) newYaw += 360;
            while (oldYaw > 360) oldYaw -= 360;
            while (newYaw > 360) newYaw -= 360;
            // Shifts the new yaw by 360 when the gap exceeds 180, so the tween takes the short
            // way. For example, old 350 and new 10 give a gap of -340, so new becomes 370 and the
            // turn is 20 degrees.
            if (newYaw - oldYaw > 0 && newYaw - oldYaw > 180)
            {
                newYaw -= 360;
            }
            if (newYaw - oldYaw < 0 && newYaw - oldYaw < -180)
            {
                newYaw += 360;
            }
            if (Mathf.Abs(newAngle.y - oldAngle.y) > 180)
            {
                // This result is overwritten just below by the newYaw value.
                newAngle = new Vector3(0, newAngle.y - 360, 0);
            }

            oldAngle = new Vector3(0, oldYaw, 0);
            newAngle = new Vector3(0, newYaw, 0);

            // Restores the old facing, because the tween starts from it.
            m_roleTransform.localRotation = Quaternion.Euler(oldAngle);
            // Every 45 degrees take 0.1 seconds, so a 90-degree turn lasts 0.2 seconds and the
            // 20-degree turn above about 0.044.
            m_rotation.duration = Mathf.Abs(newAngle.y - oldAngle.y) / 45 * 0.1f;
            if (newAngle.y > oldAngle.y)
            {
                m_rotation.from = oldAngle;
                m_rotation.to = newAngle;
                m_rotation.enabled = true;
                m_rotation.direction = AnimationOrTween.Direction.Forward;
                m_rotation.ResetToBeginning();
                m_rotation.PlayForward();
            }
            else
            {
                // For a falling yaw, from and to are swapped and the tween plays in reverse, so it
                // still moves from the old angle to the new one.
                m_rotation.from = newAngle;
                m_rotation.to = oldAngle;
                m_rotation.enabled = true;
                m_rotation.direction = AnimationOrTween.Direction.Reverse;
                m_rotation.ResetToBeginning();
                m_rotation.PlayReverse();
            }
        }
        else
        {
            m_roleTransform.LookAt(lookTarget);
        }
    }

    public GameObject LoadItem(GameObject prefab)
    {
        // The bone key is the prefab name without its first six characters; the indexer below
        // throws if no bone has that key.
        string attachName = prefab.name.Substring(6);
        GameObject item = GameObject.Instantiate(prefab);
        // This one item goes under the bone "mimaxiang" with a fixed rotation, instead of under
        // the bone its own name gives.
        if (attachName == "minigangqin")
        {
            item.transform.parent = roleBonesRef["mimaxiang"].transform;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.transform.localRotation = Quaternion.Euler(0, -90, -90);
            return item;
        }
        item.transform.parent = roleBonesRef[attachName].transform;
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = Vector3.one;
        item.transform.localRotation = Quaternion.Euler(0, 0, 0);
        return item;
    }

    public GameObject LoadEffect(GameObject prefab)
    {
        // Effect names drop seven characters. An effect with no matching bone is parented to the
        // Role transform and takes the animator's local rotation.
        string attachName = prefab.name.Substring(7);
        GameObject effect = GameObject.Instantiate(prefab);
        if (roleBonesRef.ContainsKey(attachName))
        {
            effect.transform.parent = roleBonesRef[attachName].transform;
            effect.transform.localPosition = Vector3.zero;
            effect.transform.localScale = Vector3.one;
            effect.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
        else
        {
            effect.transform.parent = m_roleTransform;
            effect.transform.localPosition = Vector3.zero;
            effect.transform.localScale = Vector3.one;
            effect.transform.localRotation = m_animator.transform.localRotation;
        }
        return effect;
    }

    public void DestroyAllItems()
    {
        foreach (GameObject root in roleBonesRef.Values)
        {
            if (root.transform.childCount > 0)
            {
                for (int i = 0; i < root.transform.childCount; i++)
                {
                    GameObject child = root.transform.GetChild(i).gameObject;
                    // Children whose names start with "Point_" are kept and all others under each
                    // bone are destroyed. Destroy is deferred to the end of the frame, so
                    // childCount stays steady while the loop runs.
                    if (!child.name.StartsWith("Point_"))
                    {
                        GameObject.Destroy(child);
                    }
                }
            }
        }
    }

    public override GameObject GetRenderTarget()
    {
        return RenderTargetGameObject;
    }

    /// <summary>
    /// Empty here. IdleFsmEnable calls it to create the idle FSM, so a subclass must override it
    /// for that setter to have any effect.
    /// </summary>
    protected virtual void LoadIdleFsm()
    {
    }

    protected virtual void LoadIdlePrefab()
    {
    }

    public override void UpdateDepth()
    {
        // Adds 100 to the depth derived from the transform; ChangeDepth adds its extra offset on
        // top of the same value.
        dynamicUnit.SetDepth(MapUtil.GetDepthByTransform(transform, 0) + 100);
    }

    public void ChangeDepth(int depth)
    {
        dynamicUnit.SetDepth(MapUtil.GetDepthByTransform(transform, 0) + 100 + depth);
    }

    public void SetActive(bool b)
    {
        gameObject.SetActive(b);
        // The shadow is toggled separately, so it hides and shows together with the role.
        if (shadow != null)
        {
            shadow.gameObject.SetActive(b);
        }
    }
}
