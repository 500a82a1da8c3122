/*
 * Extends BuildingFeedback with a roleMoveTo position and an EMainRoleAnimation value.
 */
using UnityEngine;

[AddComponentMenu("Game/Map/BuildingFeedbackAnim")]
public class BuildingFeedbackAnim : BuildingFeedback
{
	public Vector2 roleMoveTo;
	public EMainRoleAnimation anim;
}
