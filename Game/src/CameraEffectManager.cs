/*
 * Keeps one instance that runs the full-screen effects on the game camera and the map camera's
 * field of view. Callers start an effect through an Add or Start method, which sets its first
 * parameters and stamps a start time from Timer. Update then turns elapsed time into parameters
 * and switches finished filters off. Blur and the colour mask fade toward a 0 or 1 target set by
 * BlurGameArea, while the map camera's FOV eases toward m_fovTarget. Sphere and shockwave entries
 * move between an active list and a free list, so finished filter components are reused instead of
 * added again.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Drives every screen-space effect from one per-frame Update call. Timed effects treat a startTime
/// above 0.1 as running and 0 as idle.
/// </summary>
public class CameraEffectManager
{
    /// <summary>
    /// Durations in seconds: a shockwave is switched off after 0.7, and a sphere shrinks from
    /// radius 0.1 to 0 over 0.45.
    /// </summary>
    const float ShockWaveTime       = 0.7f;
    const float ShpereTime          = 0.45f;
    const float ShpereSize          = 0.1f;
    /// <summary>
    /// The frame bars close in over 0.3 s after StartFrameEffect and open back out over 0.2 s after
    /// EndFrameEffect.
    /// </summary>
    const float FrameEffectStartTime= 0.3f;
    const float FrameEffectEndTime  = 0.2f;

    public static float BaseFOV     = 28.0f;
    /// <summary>
    /// Static fields are set in declaration order, so BaseFOV is already 28 here and FocusFOV
    /// becomes 24; assigning FocusFOV to itself changes nothing.
    /// </summary>
    public static float FocusFOV    = FocusFOV = BaseFOV - 4f;

    /// <summary>
    /// Set by AddForcusEffect and read by Update: a delay, then a rise taking m_focusStartDuration,
    /// then a fall taking m_focusEndDuration, peaking at m_focusIntensity.
    /// </summary>
    private float m_focusStartDuration;
    private float m_focusEndDuration;
    private float m_focusIntensity;
    private float m_focusDelay;

    /// <summary>
    /// A sphere entry stays in the active list until its startTime drops below 0.1, then Update
    /// moves it to the free list for the next AddShpereEffect.
    /// </summary>
    List<CustomCameraEffect> m_sphereComponents = new List<CustomCameraEffect>();
    List<CustomCameraEffect> m_freeSphereComponents = new List<CustomCameraEffect>();

    List<CustomCameraEffect> m_shockWavesComponents = new List<CustomCameraEffect>();
    List<CustomCameraEffect> m_freeShockWavesComponents = new List<CustomCameraEffect>();

    /// <summary>
    /// Single-instance effects; each filter component is found or added the first time its method
    /// runs.
    /// </summary>
    CustomCameraEffect m_focusEffect        = new CustomCameraEffect();
    CustomCameraEffect m_frameEffect        = new CustomCameraEffect();
    CustomCameraEffect m_shakeCameraEffect  = new CustomCameraEffect();

    /// <summary>
    /// May stay null; the FOV easing and the FOV reset in EndBlurRapid only run when it is set.
    /// </summary>
    public Camera m_map3DCamera = null;

	
    /// <summary>
    /// Starting shake values; Update scales them down linearly to 0 over m_shakeTime.
    /// </summary>
    private float m_xShake;
    private float m_yShake;
    private float m_shakeSpeed;
    private float m_shakeTime;

	/// <summary>
	/// Blur progress from 0 to 1. Update moves it toward m_blurEffectTargetVal, which is only ever
	/// 0 or 1, and uses it for blur strength and mask alpha.
	/// </summary>
	private float m_curBlurEffectVal = 0;
	private float m_blurEffectTargetVal = 0;

    private UnityStandardAssets.ImageEffects.Blur m_blurEffect;
    private UISprite m_colorMaskSprite;

    public float m_fovTarget = BaseFOV;

    /// <summary>
    /// The first instance becomes Singleton before OnCreate runs; building a second one throws, so
    /// only one manager can exist.
    /// </summary>
    public CameraEffectManager()
    {
        if (CameraEffectManager.Singleton == null)
        {
            CameraEffectManager.Singleton = this;
            OnCreate();
        }
        else
        {
            throw new System.Exception();
        }
    }

    public static CameraEffectManager Singleton { get; private set; }

    /// <summary>
    /// Caches the map camera if there is one, then takes the Blur component from the game camera
    /// and disables it. GlobalVars.cameraGame must carry a Blur component for this to work.
    /// </summary>
    void OnCreate()
    {
        if (GlobalVars.cameraMap != null)
        {
            m_map3DCamera = GlobalVars.cameraMap.GetComponent<Camera>();
        }

        m_blurEffect = GlobalVars.cameraGame.GetComponent<UnityStandardAssets.ImageEffects.Blur>();
        m_blurEffect.enabled = false;

    }
    /// <summary>
    /// Until a sprite is given here, every colour-mask step in this class is skipped.
    /// </summary>
    public void SetColorMask(UISprite mask)
    {
        m_colorMaskSprite = mask;
    }

	public bool Blured { get; set; }

    /// <summary>
    /// Blured is true when either blur or the mask is asked for, so the mask alone still drives the
    /// fade to 1 and its alpha, even with the Blur component left off. Example: bBlur false and
    /// bShowColorMask true give target 1, the mask shown, and no Blur enabled. Focus sets the FOV
    /// target to 24, otherwise 28.
    /// </summary>
    public void BlurGameArea(bool bBlur, bool bFocus = false, bool bShowColorMask = true)
    {
		Blured = bBlur || bShowColorMask;

		if (bFocus) {
			m_fovTarget = FocusFOV;
		} else {
			m_fovTarget = BaseFOV;
		}

		if (Blured) {
			m_blurEffectTargetVal = 1;
		} else {
			m_blurEffectTargetVal = 0;
		}

		// The Blur component to drive is chosen by app flow; in any other flow the last chosen
		// component is kept. In LowMemMode it stays disabled, but the target is still set, so the
		// mask still fades.
		if(bBlur)
        {
           	if(GlobalVars.CurAppFlow == TAppFlow.Map && GlobalVars.cameraMap != null)
            {
                m_blurEffect = GlobalVars.cameraMap.GetComponent<UnityStandardAssets.ImageEffects.Blur>();
            }
            else if (GlobalVars.CurAppFlow == TAppFlow.GameMenu)
            {
                m_blurEffect = GlobalVars.cameraGame.GetComponent<UnityStandardAssets.ImageEffects.Blur>();
            }
            else if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal || 
                GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge ||
                GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle ||
                GlobalVars.CurAppFlow == TAppFlow.TreeScreen)
            {
                m_blurEffect = GlobalVars.cameraGame.GetComponent<UnityStandardAssets.ImageEffects.Blur>();
            }

            if (GlobalVars.LowMemMode == false)
            {
				m_blurEffect.enabled = true;
			}
        } else if(m_curBlurEffectVal == m_blurEffectTargetVal)
        {
			m_blurEffect.enabled = false;
		}

        // 如果启动了颜色蒙版，显示蒙版
        if (bShowColorMask && m_colorMaskSprite != null)
        {
            m_colorMaskSprite.gameObject.SetActive(true);
        }
        // 如果没有启动颜色蒙版，关闭蒙版
        if ((!bShowColorMask) && m_colorMaskSprite != null)
        {
            m_colorMaskSprite.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Stops blur and mask at once with no fade, and snaps the map camera back to BaseFOV. The Blur
	/// component is picked as in BlurGameArea, but the map case tests m_map3DCamera rather than
	/// GlobalVars.cameraMap.
	/// </summary>
	public void EndBlurRapid ()
	{
      	if(GlobalVars.CurAppFlow == TAppFlow.Map && m_map3DCamera != null)
        {
            m_blurEffect = m_map3DCamera.GetComponent<UnityStandardAssets.ImageEffects.Blur>();

        }
        else if (GlobalVars.CurAppFlow == TAppFlow.GameMenu)
        {
            m_blurEffect = GlobalVars.cameraGame.GetComponent<UnityStandardAssets.ImageEffects.Blur>();

        }
        else if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal || 
                GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge ||
                GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle ||
                GlobalVars.CurAppFlow == TAppFlow.TreeScreen)
        
        {
            m_blurEffect = GlobalVars.cameraGame.GetComponent<UnityStandardAssets.ImageEffects.Blur>();
        }
		Blured = false;
    	m_blurEffect.enabled = false;
		m_curBlurEffectVal = 0;
		m_blurEffectTargetVal = 0;
		// Back to the lightest settings, so the next fade-in starts from one iteration and no
		// spread.
		m_blurEffect.iterations = 1;
		m_blurEffect.blurSpread = 0;

        if (m_colorMaskSprite != null)
        {
			// Alpha is zeroed as well as hidden, so if the mask is shown again it starts
			// transparent until Update raises it.
			m_colorMaskSprite.color = new Color(m_colorMaskSprite.color.r, m_colorMaskSprite.color.g, m_colorMaskSprite.color.b, 0);
            m_colorMaskSprite.gameObject.SetActive(false);
        }
		if (m_map3DCamera != null) {
			m_map3DCamera.fieldOfView = BaseFOV;
		}
		m_fovTarget = BaseFOV;
	}

    /// <summary>
    /// A new call restarts the timer with the new values. GetComponent is used rather than
    /// AddComponent, so the EarthQuake filter must already be on the game camera.
    /// </summary>
    public void AddShakeCameraEffect(float xShake, float yShake, float shakeSpeed, float shakeTime)
    {
        m_xShake = xShake;
        m_yShake = yShake;
        m_shakeSpeed = shakeSpeed;
        m_shakeTime = shakeTime;

        if(m_shakeCameraEffect.effect == null)
        {
            m_shakeCameraEffect.effect = GlobalVars.cameraGame.GetComponent<CameraFilterPack_FX_EarthQuake>();
        }
        m_shakeCameraEffect.startTime = Timer.GetSysTimeSinceStartUp();
        m_shakeCameraEffect.effect.enabled = true;
        CameraFilterPack_FX_EarthQuake effect = m_shakeCameraEffect.effect as CameraFilterPack_FX_EarthQuake;
        effect.X = xShake;
        effect.Y = yShake;
        effect.Speed = shakeSpeed;
    }

    /// <summary>
    /// Adds the wide-screen filter only once, starts it at Size 0.8 for Update to shrink, and
    /// clears endStateStartTime so a closing phase already running is cancelled.
    /// </summary>
    public void StartFrameEffect()
    {
		if (m_frameEffect.effect == null) {
			m_frameEffect.effect = GlobalVars.cameraGame.AddComponent<CameraFilterPack_TV_WideScreenHorizontal>();
		}
        m_frameEffect.startTime = Timer.GetSysTimeSinceStartUp();
        m_frameEffect.endStateStartTime = 0;
        m_frameEffect.effect.enabled = true;
        CameraFilterPack_TV_WideScreenHorizontal effect = m_frameEffect.effect as CameraFilterPack_TV_WideScreenHorizontal;
        effect.Size = 0.8f;

    }

    /// <summary>
    /// Does nothing unless the opening phase is running. It ends that phase and starts the closing
    /// one, which takes Size from 0.55 back to 0.8 over 0.2 s before the filter is disabled.
    /// </summary>
    public void EndFrameEffect()
    {
        if(m_frameEffect == null || m_frameEffect.startTime < 0.1f)
        {
            return;
        }
        m_frameEffect.startTime = 0;
        m_frameEffect.endStateStartTime = Timer.GetSysTimeSinceStartUp();
        CameraFilterPack_TV_WideScreenHorizontal effect = m_frameEffect.effect as CameraFilterPack_TV_WideScreenHorizontal;
        effect.Size = 0.55f;
    }

    /// <summary>
    /// Centres a radial blur on a screen point. MovX is xPos / Width. MovY flips y about the screen
    /// centre and divides by Width. Example on a 1080×1920 screen: point (540, 960) gives MovX 0.5
    /// and MovY 0.5.
    /// </summary>
    public void AddForcusEffect(int xPos, int yPos, float startDuration = 0.4f, float endDuration = 0.4f, float intensity = 0.13f, float delay = 0f)
    {
        if (m_focusEffect.effect == null)
        {
            m_focusEffect.effect = GlobalVars.cameraGame.AddComponent<CameraFilterPack_Blur_Radial_Fast>();
        }
        m_focusEffect.startTime = Timer.GetSysTimeSinceStartUp();
        // Update treats a startTime of 0.1 or less as idle, so a start in the first 0.1 s of app
        // time is lifted to 0.2 to still count as running.
        if (m_focusEffect.startTime < 0.1f)
        {
            m_focusEffect.startTime = 0.2f;
        }

        m_focusEffect.effect.enabled = true;
        CameraFilterPack_Blur_Radial_Fast effect = m_focusEffect.effect as CameraFilterPack_Blur_Radial_Fast;
        // Intensity starts at 0 and stays there through the delay; Update raises it afterwards.
        effect.Intensity = 0;
        effect.MovX = (float)xPos / (float)BaseApplication.BaseSingleton.Width;
        effect.MovY = (float)(-(yPos - (BaseApplication.BaseSingleton.Height / 2))) / (float)BaseApplication.BaseSingleton.Width + 0.5f;

        m_focusStartDuration = startDuration;
        m_focusEndDuration = endDuration;
        m_focusIntensity = intensity;
        m_focusDelay = delay;
    }

    /// <summary>
    /// Takes the last free entry or adds a new Twirl component, so several spheres can run at once.
    /// Here the centre's y is divided by Height. Update shrinks the radius from 0.1 and the angle
    /// from 180 to 0 over 0.45 s.
    /// </summary>
    public void AddShpereEffect(int xPos, int yPos)
    {
        CustomCameraEffect spherEffect = null;
        if (m_freeSphereComponents.Count > 0)
        {
            spherEffect = m_freeSphereComponents[m_freeSphereComponents.Count - 1];
            m_freeSphereComponents.RemoveAt(m_freeSphereComponents.Count - 1);
        }
        else
        {
            spherEffect = new CustomCameraEffect();
            spherEffect.effect = GlobalVars.cameraGame.AddComponent<UnityStandardAssets.ImageEffects.Twirl>();
        }
        UnityStandardAssets.ImageEffects.Twirl effect = spherEffect.effect as UnityStandardAssets.ImageEffects.Twirl;
        effect.enabled = true;
        effect.radius = new Vector2(ShpereSize, ShpereSize);
        effect.angle = 180;
        effect.center = new Vector2((float)xPos / (float)BaseApplication.BaseSingleton.Width, (float)(-(yPos - (BaseApplication.BaseSingleton.Height / 2))) / (float)BaseApplication.BaseSingleton.Height + 0.5f);
        effect.shader = Shader.Find("Hidden/Twirt Effect Shader");

        spherEffect.startTime = Timer.GetSysTimeSinceStartUp();
        if (spherEffect.startTime < 0.1f)
        {
            spherEffect.startTime = 0.2f;
        }

        m_sphereComponents.Add(spherEffect);
    }

    /// <summary>
    /// Uses the same reuse pattern as spheres. TimeX is reset to 0 for each start; Update changes
    /// no shockwave parameters and only disables the filter after 0.7 s.
    /// </summary>
    public void AddShockWavesEffect(int xPos, int yPos)
    {
        CustomCameraEffect shockWavesEffect = null;
        if (m_freeShockWavesComponents.Count > 0)
        {
            shockWavesEffect = m_freeShockWavesComponents[m_freeShockWavesComponents.Count - 1];
            m_freeShockWavesComponents.RemoveAt(m_freeShockWavesComponents.Count - 1);
        }
        else
        {
            shockWavesEffect = new CustomCameraEffect();
            shockWavesEffect.effect = GlobalVars.cameraGame.AddComponent<CameraFilterPack_Distortion_ShockWave>();
        }
        CameraFilterPack_Distortion_ShockWave effect = shockWavesEffect.effect as CameraFilterPack_Distortion_ShockWave;
        effect.enabled = true;
        effect.PosX = (float)xPos / (float)BaseApplication.BaseSingleton.Width;
        effect.PosY = (float)(-(yPos - (BaseApplication.BaseSingleton.Height / 2))) / (float)BaseApplication.BaseSingleton.Width + 0.5f;
        effect.TimeX = 0;

        shockWavesEffect.startTime = Timer.GetSysTimeSinceStartUp();
        if (shockWavesEffect.startTime < 0.1f)
        {
            shockWavesEffect.startTime = 0.2f;
        }

        m_shockWavesComponents.Add(shockWavesEffect);
    }

    /// <summary>
    /// Each frame this runs the blur fade, FOV easing, spheres, shockwaves, focus, frame opening
    /// and closing, and shake, in that order.
    /// </summary>
    public void Update()
    {
		// 处理颜色蒙版和模糊效果
		if (m_curBlurEffectVal != m_blurEffectTargetVal) {

			if (m_blurEffectTargetVal == 1) {
				m_curBlurEffectVal += Time.deltaTime / 0.5f;

				if (m_curBlurEffectVal > m_blurEffectTargetVal) {
					m_curBlurEffectVal = m_blurEffectTargetVal;
				} 
			} 

			if (m_blurEffectTargetVal == 0) {
				m_curBlurEffectVal -= Time.deltaTime / 0.35f;

				if (m_curBlurEffectVal < m_blurEffectTargetVal) {
					m_curBlurEffectVal = m_blurEffectTargetVal;
					m_blurEffect.enabled = false;
                    if (m_colorMaskSprite != null)
                    {
                        m_colorMaskSprite.gameObject.SetActive(false);
                    }
				}
			}


			// Both branches set the same values: below 0.1 one iteration, below 0.2 two, otherwise
			// three. From 0.3 up, spread = (val − 0.2) / 0.8 × 0.5, so 0.3 gives 0.0625 and 1
			// gives 0.5. Below 0.3 spread is left at its last value.
			if(GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge || 
			    GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle) {
				if(m_curBlurEffectVal < 0.1f)
				{
					m_blurEffect.iterations = 1;
				} else if(m_curBlurEffectVal < 0.2f)
				{
					m_blurEffect.iterations = 2;
				} else if(m_curBlurEffectVal < 0.3f)
				{
					m_blurEffect.iterations = 3;
				} else {
					m_blurEffect.iterations = 3;
					m_blurEffect.blurSpread = ((m_curBlurEffectVal - 0.2f)/ 0.8f) * 0.5f;
				}
			} else {
				if(m_curBlurEffectVal < 0.1f)
				{
					m_blurEffect.iterations = 1;
				} else if(m_curBlurEffectVal < 0.2f)
				{
					m_blurEffect.iterations = 2;
				} else if(m_curBlurEffectVal < 0.3f)
				{
					m_blurEffect.iterations = 3;
				} else {
					m_blurEffect.iterations = 3;
					m_blurEffect.blurSpread = ((m_curBlurEffectVal - 0.2f)/0.8f) * 0.5f;
				}
			}

            // Alpha is 0.4 × value while Blur is on and 0.5 × value when it is off, as with
            // mask-only or LowMemMode; at full value that is 0.4 against 0.5. Alpha only changes
            // while the value is still moving.
            if (m_colorMaskSprite != null)
            {
                if (m_blurEffect.enabled)
                {
                    m_colorMaskSprite.color = new Color(m_colorMaskSprite.color.r, m_colorMaskSprite.color.g, m_colorMaskSprite.color.b, m_curBlurEffectVal * 0.4f);
                }
                else
                {
                    m_colorMaskSprite.color = new Color(m_colorMaskSprite.color.r, m_colorMaskSprite.color.g, m_colorMaskSprite.color.b, m_curBlurEffectVal * 0.5f);
                }
            }
		}

		if (m_map3DCamera != null) {
			// Each frame closes 5 × deltaTime of the remaining gap, and stops once it is within
			// 0.05 of the target.
			if (Mathf.Abs(m_map3DCamera.fieldOfView - m_fovTarget) > 0.05f) {
				m_map3DCamera.fieldOfView = Mathf.Lerp(m_map3DCamera.fieldOfView, m_fovTarget,Time.deltaTime * 5);
			}
		}

       // 缩放
        if (m_sphereComponents.Count > 0)
        {
            // The first pass animates or expires each running sphere. The second pass moves at
            // most one expired entry to the free list per frame, breaking after RemoveAt, so the
            // others are recycled on later frames.
            for (int i = 0; i < m_sphereComponents.Count; ++i)
            {
                CustomCameraEffect spherEffect = m_sphereComponents[i];
                if (spherEffect.startTime > 0.1f)
                {
                    float curTime = Timer.GetSysTimeSinceStartUp();
                    float time = curTime - spherEffect.startTime;
                    if (time > ShpereTime)
                    {
                        spherEffect.startTime = 0;
                        UnityStandardAssets.ImageEffects.Twirl effect = (UnityStandardAssets.ImageEffects.Twirl)spherEffect.effect;
                        effect.enabled = false;
                    }
                    else
                    {
                        UnityStandardAssets.ImageEffects.Twirl effect = (UnityStandardAssets.ImageEffects.Twirl)spherEffect.effect;
                        // Radius and angle fall linearly; halfway through, at 0.225 s, the radius
                        // is 0.05 and the angle 90.
                        float radius = ShpereSize - (time / ShpereTime) * ShpereSize;
                        effect.radius = new Vector2(radius, radius);
                        effect.angle = 180 - (time / ShpereTime) * 180;
                    }
                }
            }
            for (int i = 0; i < m_sphereComponents.Count; ++i)
            {
                CustomCameraEffect spherEffect = m_sphereComponents[i];

                if (spherEffect.startTime < 0.1f)
                {
                    m_freeSphereComponents.Add(spherEffect);
                    m_sphereComponents.RemoveAt(i);
                    break;
                }
            }
        }

        // 光环滤镜
        if (m_shockWavesComponents.Count > 0)
        {
            // Shockwaves use the same two passes: expire after 0.7 s, then recycle at most one
            // entry per frame.
            for (int i = 0; i < m_shockWavesComponents.Count; ++i)
            {
                CustomCameraEffect shockWavesEffect = m_shockWavesComponents[i];
                if (shockWavesEffect.startTime > 0.1f)
                {
                    float curTime = Timer.GetSysTimeSinceStartUp();
                    float time = curTime - shockWavesEffect.startTime;
                    if (time > ShockWaveTime)
                    {
                        shockWavesEffect.startTime = 0;
                        shockWavesEffect.effect.enabled = false;
                    }
                }
            }
            for (int i = 0; i < m_shockWavesComponents.Count; ++i)
            {
                CustomCameraEffect shockWavesEffect = m_shockWavesComponents[i];

                if (shockWavesEffect.startTime < 0.1f)
                {
                    m_freeShockWavesComponents.Add(shockWavesEffect);
                    m_shockWavesComponents.RemoveAt(i);
                    break;
                }
            }
        }

        // 聚焦
        if (m_focusEffect.startTime > 0.1f)
        {
            float curTime = Timer.GetSysTimeSinceStartUp();
            float time = curTime - m_focusEffect.startTime;
            if (time > m_focusEndDuration + m_focusStartDuration + m_focusDelay)
            {
                m_focusEffect.effect.enabled = false;
                m_focusEffect.startTime = 0;
            }
            else
            {
                CameraFilterPack_Blur_Radial_Fast effect = m_focusEffect.effect as CameraFilterPack_Blur_Radial_Fast;
                
                if (time < m_focusDelay)
                {
                    // do nothing
                }
				else if (time < m_focusStartDuration + m_focusDelay)
				{
                    effect.Intensity = m_focusIntensity * (time - m_focusDelay) / m_focusStartDuration;
				}
                else
                {
                    effect.Intensity = m_focusIntensity * (m_focusStartDuration + m_focusEndDuration + m_focusDelay - time) / m_focusEndDuration;
                }
            }
        }

        // 两边挡
        if (m_frameEffect.startTime > 0.1f)
        {
            float curTime = Timer.GetSysTimeSinceStartUp();
            float time = curTime - m_frameEffect.startTime;

			if (time > FrameEffectStartTime) {
				CameraFilterPack_TV_WideScreenHorizontal effect = m_frameEffect.effect as CameraFilterPack_TV_WideScreenHorizontal;
				effect.Size = 0.55f;
			}
			else
			{
				CameraFilterPack_TV_WideScreenHorizontal effect = m_frameEffect.effect as CameraFilterPack_TV_WideScreenHorizontal;
				effect.Size = 0.8f - (time / FrameEffectStartTime) * 0.25f;
			}
        }

        // 蒙版终止状态
        if(m_frameEffect.endStateStartTime > 0.1f)
        {
            float curTime = Timer.GetSysTimeSinceStartUp();
            float time = curTime - m_frameEffect.endStateStartTime;

            if(time > FrameEffectEndTime)
            {
                m_frameEffect.endStateStartTime = 0;
                CameraFilterPack_TV_WideScreenHorizontal effect = m_frameEffect.effect as CameraFilterPack_TV_WideScreenHorizontal;
                effect.Size = 0.8f;
                effect.enabled = false;
            }
            else
            {
                CameraFilterPack_TV_WideScreenHorizontal effect = m_frameEffect.effect as CameraFilterPack_TV_WideScreenHorizontal;
                effect.Size = 0.55f + (time / FrameEffectEndTime) * 0.25f;
            }

        }

        // 震动
        if (m_shakeCameraEffect.startTime > 0.1f)
        {
            float curTime = Timer.GetSysTimeSinceStartUp();
            float time = curTime - m_shakeCameraEffect.startTime;
            if (time > m_shakeTime)
            {
                m_shakeCameraEffect.startTime = 0;
                m_shakeCameraEffect.effect.enabled = false;
            }
            else
            {
                CameraFilterPack_FX_EarthQuake effect = m_shakeCameraEffect.effect as CameraFilterPack_FX_EarthQuake;
                effect.X = m_xShake - (time / m_shakeTime * m_xShake);
                effect.Y = m_yShake - (time / m_shakeTime * m_yShake);
                effect.Speed = m_shakeSpeed - (time / m_shakeTime * m_shakeSpeed);
            }

        }

    }
}
