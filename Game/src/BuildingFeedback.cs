/*
 * Map component holding an fsmName, two Vector2 values and depthChange; virtual OnFeedback hands
 * its id to the FeedbackManager singleton.
 */
using UnityEngine;

[AddComponentMenu("Game/Map/BuildingFeedback")]
public class BuildingFeedback : MonoBehaviour
{
	public string fsmName;
	public Vector2 moveDestination;
	public Vector2 lookAt;
	public int depthChange = 0;

	public virtual void OnFeedback(int id)
	{
		SingletonClass<FeedbackManager>.Singleton.OnFeedback(id);
	}
}
