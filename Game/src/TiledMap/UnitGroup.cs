/*
 * Keeps one map group's moving units and static layers, registering each static layer with the
 * shared MapObjectSort singleton at its own depth on Start, recomputing unit depths from position
 * in ResetDepth, and destroying both kinds of objects in Destroy.
 */
using UnityEngine;
using System.Collections.Generic;


namespace TiledMap
{
	/// <summary>
	/// 地表分组，包含静态物体和动物物体
	/// </summary>
	[AddComponentMenu("Game/Map/UnitGroup")]
	public class UnitGroup : MonoBehaviour
	{
		/// <summary>
		/// Y轴偏移， 用于位置重置
		/// </summary>
		public int offsetY;

		/// <summary>
		/// 该分组的所有动态物件
		/// </summary>
		public List<MapUnit> units = new List<MapUnit>();
		/// <summary>
		/// 该分组的所有静态元素
		/// </summary>
		public List<StaticLayer> staticLayers = new List<StaticLayer>();

		void Start()
		{
			AddSortObject();
		}

		/// <summary>
		/// 添加需要排序的物件
		/// </summary>
		public void AddSortObject()
		{
			for (int i = 0; i < staticLayers.Count; i++)
			{
				SingletonClass<MapObjectSort>.Singleton.AddObject(staticLayers[i].transform, staticLayers[i].GetDepth());
			}
		}

		/// <summary>
		/// 分组深度重排
		/// </summary>
		public void ResetDepth(int offsetY = 0)
		{
			// Uses the parameter, not the offsetY field: a group at local y 10 with offsetY 5 is
			// treated as sitting at y 15.
			Vector3 groupPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + offsetY, transform.localPosition.z);
			for (int i = 0; i < units.Count; i++)
			{
				// Each unit's depth comes from its local position plus the shifted group position.
				units[i].SetDepth(MapUtil.GetDepthByPosition(units[i].transform.localPosition + groupPosition));
			}
		}

		/// <summary>
		/// 删除组
		/// </summary>
		public void Destroy()
		{
			for (int i = 0; i < units.Count; i++)
			{
				Destroy(units[i].gameObject);
			}

			for (int i = 0; i < staticLayers.Count; i++)
			{
				// The layer leaves the sorter before its object is destroyed.
				SingletonClass<MapObjectSort>.Singleton.RemoveObject(staticLayers[i].gameObject);
				Destroy(staticLayers[i].gameObject);
			}
		}
	}

}
