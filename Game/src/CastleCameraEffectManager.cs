/*
 * Drives a single shock-wave filter on the game camera, which is created on first use and reused
 * after that. AddShockWavesEffect places and restarts the filter from a screen position and a
 * stage row of CustomConfig.BombEffectParam. Update disables it after ShockWaveTime seconds.
 * startTime is the running flag: above 0.1 means active, 0 means idle.
 */
using UnityEngine;

public class CastleCameraEffectManager : SingletonClass<CastleCameraEffectManager> {
	const float ShockWaveTime = 1.7f;
	CustomCameraEffect m_shockWavesComponent = null;
	public void AddShockWavesEffect(int xPos, int yPos, int stage)
	{
		CustomCameraEffect effect = null;
		if (m_shockWavesComponent == null)
		{
			m_shockWavesComponent = new CustomCameraEffect () ;
			m_shockWavesComponent.effect = GlobalVars.cameraGame.AddComponent<CameraFilterPack_Castle_ShockWave> ();
		}
		effect = m_shockWavesComponent;
		CameraFilterPack_Castle_ShockWave shockWave = effect.effect as CameraFilterPack_Castle_ShockWave;
		shockWave.enabled = true;
		shockWave.PosX = xPos / (float)BaseApplication.BaseSingleton.Width;
		if(Application.platform == RuntimePlatform.Android)
		{
			// Y is measured from screen centre, divided by width like X, shifted by 0.5 and
			// flipped on Android: width 1000, height 600, y 400 gives 0.6, or 0.4 on Android.
			shockWave.PosY = (-(yPos - BaseApplication.BaseSingleton.Height / 2)) / (float)BaseApplication.BaseSingleton.Width + 0.5f;
		}
		else{
			shockWave.PosY = (yPos - BaseApplication.BaseSingleton.Height / 2) / (float)BaseApplication.BaseSingleton.Width + 0.5f;
		}
		shockWave.TimeX = 0;
		shockWave.Speed = CustomConfig.BombEffectParam[stage][0];
		shockWave.param1 = CustomConfig.BombEffectParam[stage][1];
		shockWave.param2 = CustomConfig.BombEffectParam[stage][2];
		effect.startTime = Timer.GetSysTimeSinceStartUp ();
		// Keeps startTime above Update's 0.1 threshold when the timer is still near zero, so an
		// early effect is not taken as idle.
		if (effect.startTime < 0.1f) {
			effect.startTime = 0.2f;
		}
	}

	public void Update()
	{
		if (m_shockWavesComponent != null) {
			CustomCameraEffect effect = m_shockWavesComponent;
			if (effect.startTime > 0.1f) {
				float timeGone = Timer.GetSysTimeSinceStartUp () - effect.startTime;
				if (timeGone > ShockWaveTime) {
					effect.startTime = 0;
					effect.effect.enabled = false;
				}
			}
		}
	}
}
