/*
 * Plays a frame animation at a screen point on the map: StartPlay maps pixels into terrain-local
 * space and restarts the clock, then Update shows one image per STEP seconds and holds the last.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Game/Map/BuildingUpgrade")]
public class BuildingUpgrade : MonoBehaviour{

	public Image[] sprites;
	float time;
	const float STEP = 0.14f;
	void Start(){
		UpdateIndex(-1);
	}
	void Update(){
		time += Time.deltaTime;
		// The minus one leaves the first STEP blank; at time 0.3, 0.3/0.14 truncates to 2, so
		// image 1 shows.
		int index = (int)(time / STEP) - 1;
		if(index >= sprites.Length)
			index = sprites.Length - 1;
		UpdateIndex(index);
	}
	public void StartPlay(Vector2 pos){
		float adjust = (float)(CastleApplication.Singleton.Height) / Screen.height;
		pos *= adjust;
		float scale = MapGlobal.MapTerrain.transform.localScale.x;
		Vector3 loc = new Vector3(pos.x - CastleApplication.Singleton.Width / 2,  pos.y - CastleApplication.Singleton.Height / 2);
		loc -= MapGlobal.MapTerrain.transform.localPosition;
		loc /= scale;
		transform.localPosition = loc;
		gameObject.SetActive(true);
		UpdateIndex(-1);
		time = 0;
		// The inverse terrain scale keeps the effect's on-screen size fixed however far the map is
		// zoomed.
		transform.localScale = new Vector3(1 / scale, 1 / scale, 1);
	}
	void UpdateIndex(int index){
		for(int i=0;i<sprites.Length;++i)
		{
			sprites[i].gameObject.SetActive(false);
		}
		if(index >= 0 && index < sprites.Length)
			sprites[index].gameObject.SetActive(true);
	}
}
