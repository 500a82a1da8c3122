using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One style of a building group placed on the map. The registered building of a group that is not
/// unlocked, and has no style chosen (a finished timed unlock chooses one), stays hidden until Unlock;
/// during a timed unlock a construction site stands in its place.
/// </summary>
[AddComponentMenu("Game/Map/Building")]
public class Building : MonoBehaviour
{
    private const float AnimTime = 0.5f;

    public EBuildingGroup buildingGroup;

    /// <summary>
    /// The construction site of a timed unlock; BuildingManager destroys it when the unlock ends.
    /// </summary>
    [NonSerialized]
    public Transform buildAnim;

    // Full size, taken before the first animation shrinks the building.
    private Vector3 m_scale;
    private bool m_hasScale;

    void Start()
    {
        SortImmediately();
        BuildingManager bm = BuildingManager.Singleton;
        // Style previews of the change window are not the registered building and keep their state.
        if (bm.BuildingGroups[(int)buildingGroup].buidingComponent == this && !bm.IsBuildingGroupUnlock(buildingGroup) && bm.GroupSelect[(int)buildingGroup] < 0)
        {
            SetActive(false);
            if (bm.IsUnlocking(buildingGroup))
            {
                LoadUnlockAnim(bm.GetUnlokingRestTime(buildingGroup));
            }
        }
    }

    /// <summary>
    /// Shows the building, grows it into place and then calls cb.
    /// </summary>
    public void Unlock(Action cb = null)
    {
        SetActive(true);
        StartCoroutine(Grow(cb));
    }

    /// <summary>
    /// Hides the building behind a construction site; the site stays until the unlock ends, however long
    /// restSeconds is.
    /// </summary>
    public void LoadUnlockAnim(int restSeconds)
    {
        if (buildAnim == null)
        {
            buildAnim = Util.LoadPrefabAtParent("Map/Prefab/BuildingAnim", transform.parent).transform;
            buildAnim.localPosition = transform.localPosition;
        }
        SetActive(false);
    }

    /// <summary>
    /// Speed-up of a timed unlock: pays the mission's clearCDGold, finishes the mission and unlocks the
    /// building. False when the coins are short.
    /// </summary>
    public bool FinishMissionAndUnlockBuilding()
    {
        BuildingManager.UnlockingBuildingGroup unlocking = BuildingManager.Singleton.GetUnlockingBuildingGroup(buildingGroup);
        CastleMissionManager.Mission mission = CastleMissionManager.Singleton.GetMission(unlocking.chapter, unlocking.missionId);
        if (!PaymentManager.GetInstance().ConsumeCoins(mission.clearCDGold))
        {
            return false;
        }
        CastleMissionManager.Singleton.FinishTimedMission(mission.id);
        BuildingManager.Singleton.FinishUnlockingBuilding(unlocking.chapter, unlocking.missionId);
        HudManager.Instance.RefreshMenu();
        return true;
    }

    /// <summary>
    /// Sorts the building among the map objects now instead of on its first frame.
    /// </summary>
    public void SortImmediately()
    {
        TiledMap.MapObjectSort.Singleton.AddObject(transform, MapUtil.GetDepthByTransform(transform, 0));
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public void Destroy()
    {
        TiledMap.MapObjectSort.Singleton.RemoveObject(gameObject);
        Destroy(gameObject);
    }

    public void PlayChangeBuildingAnim()
    {
        StartCoroutine(Grow(null));
    }

    private IEnumerator Grow(Action cb)
    {
        if (!m_hasScale)
        {
            m_scale = transform.localScale;
            m_hasScale = true;
        }
        for (float t = 0; t < AnimTime; t += Time.deltaTime)
        {
            transform.localScale = m_scale * (t / AnimTime);
            yield return null;
        }
        transform.localScale = m_scale;
        if (cb != null)
        {
            cb();
        }
    }
}
