using UnityEngine;

public class CastleEnviroment : MonoBehaviour
{
	/// <summary>
	/// The instance.
	/// </summary>
	public static CastleEnviroment Instance;
	
	/// <summary>
	/// Skip new comer tips and guide
	/// </summary>
	public bool SkipNewPlayer;
	
	/// <summary>
	/// The experimental effect.
	/// </summary>
	public bool ExperimentalEffect;
	
	/// <summary>
	/// The low performance.
	/// </summary>
	public bool LowPerformance;
	
	/// <summary>
	/// The high performance.
	/// </summary>
	public bool HighPerformance;
	
	void Awake()
	{
		// The last Awake wins; a later instance replaces the static reference.
		Instance = this;


		Debug.Log("graphicsDeviceType = " + SystemInfo.graphicsDeviceType.ToString());
		Debug.Log("graphicsShaderLevel = " + SystemInfo.graphicsShaderLevel);
		switch(SystemInfo.graphicsDeviceType)
		{
			// OpenGL ES 2 devices are flagged as low performance regardless of shader level.
			case UnityEngine.Rendering.GraphicsDeviceType.OpenGLES2:
				Debug.Log("graphics opengl es 2.0, set low performance");
				LowPerformance = true;
				break;
		}


		// Shader level 30 corresponds to shader model 3.0; anything lower also forces
		// LowPerformance. The flag is only ever set here, never cleared.
		if(SystemInfo.graphicsShaderLevel < 30)
		{
			Debug.Log("shader level < 30, set low performance");
			LowPerformance = true;
		}
	}
}
