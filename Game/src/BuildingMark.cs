/*
 * On Start, loads the prefab for buildingGroup through Util.LoadBuildingPrefab and stores its
 * Building component in BuildingManager's slot for that group, then destroys this marker object.
 * If loading fails, it logs an error and the marker stays in the scene.
 */
using UnityEngine;

[AddComponentMenu("Game/Map/BuildingMark")]
public class BuildingMark : MonoBehaviour
{
	public EBuildingGroup buildingGroup;

	// Use this for initialization
	void Start()
	{
		GameObject building = Util.LoadBuildingPrefab(buildingGroup, this.gameObject);
		if (building == null)
		{
			Debug.LogError("load building group error : " + buildingGroup.ToString());
			return;
		}
		Building buildingComponent = building.GetComponent<Building>();
		SingletonClass<BuildingManager>.Singleton.BuildingGroups[(int)buildingGroup].buidingComponent = buildingComponent;
		Object.Destroy(this.gameObject);
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "building");
	}
}
