/*
 * Holds the map scene's shared objects in static fields and sets them up when the scene starts.
 * Start runs Init, then CheckCat. Init finds the camera, terrain and map under the tagged root and
 * spawns the main role, patrol FSM and building-upgrade object. CheckCat spawns the cat once
 * mission progress allows. Both publish their objects into PlayMaker global variables. UnloadMap
 * stores the zoom and terrain position that the next Init restores, and Blur starts a per-frame
 * fade of the camera blur that Update drives through curBlur.
 */
using UnityEngine;

using HedgehogTeam.EasyTouch;
using HutongGames.PlayMaker;
using UnityStandardAssets.ImageEffects;
using TiledMap;

public class MapGlobal : MonoBehaviour
{
	public static Camera MapCamera;

	public static bool MapEnable = false;

	/// <summary>
	/// Gates the one-time start position in Init; Init clears it, and because it is static it stays
	/// cleared on later map loads.
	/// </summary>
	public static bool firstInGame = true;

	public static Transform MapTerrain;

	public static Map MainMap;

	public static MainRoleController MainRole;

	public static CatController Cat;

	public static BuildingUpgrade BuildingUpgrade;

	public static Transform renderTargetParent;

	public static Transform StaticTerrainLayer;

	/// <summary>
	/// Instance of the patrol FSM prefab made by Init; UnloadMap destroys its GameObject, so
	/// UnloadMap needs Init to have run.
	/// </summary>
	private static PlayMakerFSM patrolManager;

	/// <summary>
	/// Found on the camera by Init, so Update and SetBlur depend on Init having run first.
	/// </summary>
	private static Blur blurEffect;
	private static MapBlur mapBlur;

	public static MapGlobal Instance;
	/// <summary>
	/// Fade level: it rises 10 per second while blurring until it reaches at least 3, falls 10 per
	/// second afterwards, and sets the blur iteration count.
	/// </summary>
	private float curBlur;
	private bool isBlur;

	/// <summary>
	/// Saved by UnloadMap and applied by the next Init, so the view carries over when the map is
	/// reloaded; the first load uses 0.7 and the origin.
	/// </summary>
	public static float lastMapZoom = 0.7f;
	private static Vector3 lastCameraPos = Vector3.zero;

	private void Awake()
	{
		// Lets the static Blur reach this object's fade state; OnDestroy clears it so Blur skips
		// the fade once this object is gone.
		Instance = this;
		isBlur = false;
		curBlur = 0f;
		GameObject map = GameObject.FindGameObjectWithTag("MapRoot");
		// PrefabRef.LoadAtRenderTarget parents new objects under this transform.
		renderTargetParent = map.transform.FindChild("RenderTargetParent");
	}

	void OnDestroy()
	{
		blurEffect = null;
		Instance = null;
	}

	// Use this for initialization
	void Start()
	{
		// Init must run before CheckCat, since the cat is parented to MapTerrain, which Init sets.
		Util.PlayMusic("MapMusic");

		BuildingManager bm = BuildingManager.Singleton;

		Init();
		CheckCat();
        MapMaskManager.Singleton.Update();
	}

	public static void Init()
	{
		GameObject map = GameObject.FindGameObjectWithTag("MapRoot");
		Transform mapTrans = map.transform.FindChild("MapTerrain");

		MapCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

        // On an iPhone X the camera is limited to the rect the application supplies.
        if(CastleApplication.Singleton.isIphoneX)
        {
            MapCamera.rect = CastleApplication.Singleton.cameraRect;
        }

		mapBlur = MapCamera.GetComponent<MapBlur>();
		// The extra map blur runs only when the experimental effect setting is on; Blur later
		// toggles it opposite to the main blur.
		mapBlur.enabled = CastleEnviroment.Instance.ExperimentalEffect;

		blurEffect = MapCamera.gameObject.GetComponent<Blur>();

		MainMap = mapTrans.transform.FindChild("Map").GetComponent<Map>();

		StaticTerrainLayer = mapTrans.transform.FindChild("StaticTerrainLayer");

		// Setting parent keeps the world scale, so localScale is reset to one to take on the
		// terrain's scale; MainRoleController sits on the prefab's first child.
		GameObject roleNode = UnityEngine.GameObject.Instantiate(Resources.Load<GameObject>("Map/Role/MainRole"));
		roleNode.transform.parent = mapTrans.transform;
		roleNode.transform.localScale = Vector3.one;

		MainRole = roleNode.transform.GetChild(0).GetComponent<MainRoleController>();

		MapObjectSort.Singleton.SortedPanel = mapTrans.FindChild<SortedPanel>("SortedPanel");
		MapObjectSort.Singleton.Init();

		GameObject obj = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Map/FSM/PatrolManager"));
		patrolManager = obj.GetComponent<PlayMakerFSM>();
		MapEnable = true;
		MapTerrain = mapTrans;

		// Loaded inactive and handed out through the static BuildingUpgrade field.
		obj = Util.LoadPrefabAtParent("Map/Prefab/BuildingUpgrade", mapTrans);
		obj.SetActive(false);
		BuildingUpgrade = obj.GetComponent<BuildingUpgrade>();

		// Only while firstInGame is set: chapter 1 before MainRoleInsideMission uses the outside
		// spot, otherwise MainRoleInitPosition[chapter - 1] applies, so chapter 2 takes index 1.
		if (firstInGame)
		{
			int chapter = CastleMissionManager.Singleton.GetCurChapterAvailable();
			if (chapter == 1 && CastleMissionManager.Singleton.MajorProgress < CustomConfig.MainRoleInsideMission)
			{
				MainRole.pos = CustomConfig.MainRoleInitPositionOutSide;
			}
			else
			{
				MainRole.pos = CustomConfig.MainRoleInitPosition[chapter - 1];
			}
			MainRole.cameraFocusOnce = true;
			firstInGame = false;
		}

		// Restores the zoom and offset saved by UnloadMap.
		MapDrag drag = mapTrans.GetComponent<MapDrag>();
		drag.zoom = lastMapZoom;
		mapTrans.transform.localPosition = lastCameraPos;

		// Exposes the role to PlayMaker FSMs through the global variable MainRole.
		FsmGameObject mainRoleRef = PlayMakerGlobals.Instance.Variables.FindFsmGameObject("MainRole");
		mainRoleRef.Value = MainRole.gameObject;
	}

	/// <summary>
	/// Removes objects Init made outside the map tree and keeps zoom and terrain position for the
	/// next Init; it looks the map root up by tag, so the root must still exist.
	/// </summary>
	public static void UnloadMap()
	{
		DestroyIdleFsm();

		FeedbackManager.Singleton.ClearRandomFeedback();

		Object.Destroy(patrolManager.gameObject);

		GameObject map = GameObject.FindGameObjectWithTag("MapRoot");
		Transform mapTrans = map.transform.FindChild("MapTerrain");

		MapDrag drag = mapTrans.GetComponent<MapDrag>();
		lastMapZoom = drag.zoom;
		lastCameraPos = mapTrans.transform.localPosition;
	}

	/// <summary>
	/// Long tap threshold is one second; DisableMapTouchParam turns off UI detection and two-finger
	/// gestures but leaves this time unchanged.
	/// </summary>
	public static void SetMapTouchParam()
	{
		EasyTouch.SetEnableUIDetection(true);

		EasyTouch.SetEnable2FingersGesture(true);
		EasyTouch.SetLongTapTime(1f);
	}

	public static void DisableMapTouchParam()
	{
		EasyTouch.SetEnableUIDetection(false);
		EasyTouch.SetEnable2FingersGesture(false);
	}

	void Update()
	{
		FeedbackManager.Singleton.Update();

		// Fade in: curBlur grows 10 per second and iterations follow its integer part (0, 1, 2)
		// until it reaches 3; then iterations stay at 3 and spread is (curBlur - 2) / 4, so 3.1
		// gives 0.275.
		if (isBlur)
		{
			if (curBlur >= 3f)
			{
				blurEffect.blurSpread = (curBlur - 2f) / 4f;
				blurEffect.iterations = 3;
			}
			else
			{
				curBlur += Time.deltaTime * 10f;
				blurEffect.iterations = (int)curBlur;
			}
		}
		// Fade out: curBlur drops 10 per second, lowering iterations, and the blur is disabled
		// once curBlur reaches 0 or less; starting from 3.5 this takes 0.35 seconds.
		if (!isBlur && blurEffect.enabled)
		{
			if (curBlur <= 0f)
			{
				blurEffect.enabled = false;
			}
			else
			{
				curBlur -= Time.deltaTime * 10f;
				blurEffect.iterations = (int)curBlur;
			}
		}
	}

	/// <summary>
	/// Destroys whatever the PlayMaker global CurrentIdle points at and clears the variable, so a
	/// repeat call does nothing.
	/// </summary>
	public static void DestroyIdleFsm()
	{
		FsmGameObject currentIdleRef = PlayMakerGlobals.Instance.Variables.FindFsmGameObject("CurrentIdle");
		if (currentIdleRef.Value != null)
		{
			Object.Destroy(currentIdleRef.Value);
			currentIdleRef.Value = null;
		}
	}

	/// <summary>
	/// Spawns the cat once progress is past chapter CatMissionProgress[0], or in that chapter at or
	/// beyond mission CatMissionProgress[1]. With {2, 5}, chapter 3 or chapter 2 mission 5 spawns
	/// it, but chapter 2 mission 4 does not. Because Cat is static, the cat is made only once.
	/// </summary>
	public static void CheckCat()
	{
		int chapter = CastleMissionManager.Singleton.CurrentChapter;
		int mission = CastleMissionManager.Singleton.MajorProgress;

		int catAvailableChapter = CustomConfig.CatMissionProgress[0];
		int catAvailableMission = CustomConfig.CatMissionProgress[1];

		if (Cat == null)
		{
			if (chapter > catAvailableChapter || (chapter == catAvailableChapter && mission >= catAvailableMission))
			{
				GameObject catObj = GameObject.Instantiate(UnityEngine.Resources.Load<GameObject>("Map/Role/Cat"));
				catObj.transform.parent = MapTerrain.transform;
				catObj.transform.localScale = Vector3.one;
				Cat = catObj.GetComponent<CatController>();
				// At exactly the unlock point the cat starts at CatInitPosition[0]; at any later
				// progress it is placed at random.
				if (CastleMissionManager.Singleton.CurrentChapter == CustomConfig.CatMissionProgress[0]
					&& CastleMissionManager.Singleton.MajorProgress == CustomConfig.CatMissionProgress[1])
				{
					Cat.pos = CustomConfig.CatInitPosition[0];
				}
				else
				{
					Cat.RandPos();
				}
				Cat.IdleFsmEnable = true;
			}
		}
		// Runs even when no new cat was made, so an existing cat is published to PlayMaker's Cat
		// variable again.
		if (Cat != null)
		{
			FsmGameObject catRef = PlayMakerGlobals.Instance.Variables.FindFsmGameObject("Cat");
			catRef.Value = Cat.gameObject;
		}
	}

	/// <summary>
	/// Blurs the game area through CameraEffectManager and starts or reverses the fade if a
	/// MapGlobal exists. With the experimental effect on, it also hides the extra map blur while
	/// blurring. mapBlur is set by Init.
	/// </summary>
	public static void Blur(bool on)
	{
		CameraEffectManager.Singleton.BlurGameArea(false, false, on);

		if (Instance != null)
		{
			Instance.SetBlur(on);
		}

		if (CastleEnviroment.Instance.ExperimentalEffect)
		{
			mapBlur.enabled = !on;
		}
	}

	/// <summary>
	/// Turning on re-enables a disabled blur from zero iterations and leaves curBlur as it is, so a
	/// fade-out in progress turns around. Turning off caps curBlur at 3.5, which bounds the
	/// fade-out time.
	/// </summary>
	private void SetBlur(bool on)
	{
		isBlur = on;

		if (on)
		{
			if (!blurEffect.enabled)
			{
				blurEffect.enabled = true;
				blurEffect.iterations = 0;
			}
		}

		if (!on)
		{
			if (curBlur > 3f)
			{
				curBlur = 3.5f;
			}
		}

	}
}
