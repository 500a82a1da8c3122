using UnityEngine;

// attach this script on Bird's sprite, it will change sprite when bird moving.

public class CapController : MonoBehaviour
{

	// index of this bird , from 0
	public int BirdIndex = 0;
	
	
	// cap sprite
	private UISprite m_sprite = null;
	// last time record position
	private float m_lastGetPosTime = 0.0f;
	// is explode
	private bool m_bExplode = false;
	// is hide
	private bool m_bHide = false;
	// start move time
	private float m_startMoveTime = 0.0f;
	
	// last and before position
	private Vector3 m_lastPos0;
	/// <summary>
	/// Two previous samples are kept so the vertical change is summed over two intervals, which
	/// evens out jitter.
	/// </summary>
	private Vector3 m_lastPos1;
	// is base position
	private bool m_bBasePos = true;
	// is base angle
	private bool m_bBaseAngel = true;
	
	// Use this for initialization
	public void Start () {
		if ( null == m_sprite )
		{
			m_sprite = GetComponent<UISprite>();
		}
	}
	
	// start move
	public void StartMove()
	{
		// A start time of 0 means not moving, so Update does nothing until this is called.
		m_startMoveTime = Timer.GetGameTimeSinceStartUp();
	}
	
	// reset this controller
	public void Reset()
	{
		m_lastPos0 = transform.position;
		m_lastPos1 = transform.position;
		m_lastGetPosTime = Timer.GetGameTimeSinceStartUp();
		m_bBasePos = true;
		m_bBaseAngel = true;
		
		m_sprite = GetComponent<UISprite>();
		// set explode false
		m_bExplode = false;
		m_bHide =false;

	    // Reset also fetches the sprite, so it can run before Start.
	    m_sprite.spriteName = "Bird" + BirdIndex +"_Cap_Base";
	}
	
	// set explode
	public void SetExplode()
	{
		// Explosion is only latched once a sprite exists; after that Update stops changing the cap
		// until Reset.
		if ( null != m_sprite )
		{
			m_bExplode = true;
            m_sprite.spriteName = "Bird" + BirdIndex + "_Cap_Exploded";
        }
	}

	public void SetHide(bool bVal)
	{
		m_bHide = bVal;
		if ( m_bHide )
		{
			// An empty sprite name blanks the cap while hidden.
			m_sprite.spriteName = "";
		}
		else
		{
			m_sprite.spriteName = "Bird" + BirdIndex +"_Cap_Base";
		}
	}
	
	// Update is called once per frame
	private void Update () {
		// check if start move
		if ( 0.0f == m_startMoveTime )
		{
			return;
		}
		// check if explode
		if ( m_bExplode || m_bHide )
		{
			return;
		}
		// check if need update
		if ( Timer.GetGameTimeSinceStartUp() > m_lastGetPosTime + 0.05f )
		{
			// check if need update by angle first
			bool bUpdateByAngle = false;
			// is update by position
			bool bUpdateByPos = false;
			// current angel
			float fAngel = transform.parent.parent.rotation.eulerAngles.z;
			// Folds the grandparent's z rotation into -180..180 so left and right tilts compare by
			// sign.
			if ( fAngel > 180.0f )
			{
				fAngel -= 360;
			}
			// left
			if ( fAngel > 5.0f && fAngel < 25.0f )
			{
				m_sprite.spriteName = "Bird" + BirdIndex +"_Cap_Left1";
				bUpdateByAngle = true;
                m_bBaseAngel = false;
			}
			else if ( fAngel > 25.0f )
			{
				m_sprite.spriteName = "Bird" + BirdIndex + "_Cap_Left2";
				bUpdateByAngle = true;
                m_bBaseAngel = false;
			}
			// right
			else if ( fAngel < -5.0f && fAngel > -25.0f )
			{
				m_sprite.spriteName = "Bird" + BirdIndex + "_Cap_Right1";
				bUpdateByAngle = true;
                m_bBaseAngel = false;
            }
			else if ( fAngel < -25.0f )
			{
				m_sprite.spriteName = "Bird" + BirdIndex +"_Cap_Right2";
				bUpdateByAngle = true;
                m_bBaseAngel = false;
            }
			// if not, check by position
			if ( !bUpdateByAngle )
			{
				// get change
				float fPosDelta = transform.position.y - m_lastPos0.y;
                
				float fPosDiff = fPosDelta + ( transform.position.y - m_lastPos1.y );
				// Small vertical changes under 0.005 are ignored; downward thresholds are larger
				// than upward ones, e.g. a sum of -0.012 changes nothing.
				if ( Mathf.Abs(fPosDiff) > 0.005f )
				{
					// up
					if ( fPosDiff > 0.01f && fPosDiff < 0.03f )
					{
						m_sprite.spriteName = "Bird" + BirdIndex + "_Cap_Up1";
						m_bBasePos = false;
						bUpdateByPos = true;
					}
					else if ( fPosDiff > 0.03f )
					{
						m_sprite.spriteName = "Bird" + BirdIndex +"_Cap_Up2";
						m_bBasePos = false;
						bUpdateByPos = true;
					}
					// down
					else if ( fPosDiff < -0.015f && fPosDiff > -0.05f )
					{
						m_sprite.spriteName = "Bird" + BirdIndex +"_Cap_Down1";
						m_bBasePos = false;
						bUpdateByPos = true;
					}
					else if ( fPosDiff < -0.05f )
					{
						m_sprite.spriteName = "Bird" + BirdIndex +"_Cap_Down2";
						m_bBasePos = false;
						bUpdateByPos = true;
					}
				}
			}
			
			// back to base sprite
			if ( !bUpdateByAngle && !bUpdateByPos )
			{
				if ( !m_bBaseAngel || !m_bBasePos )
				{
					m_sprite.spriteName = "Bird" + BirdIndex + "_Cap_Base";
					m_bBasePos = true;
					m_bBaseAngel = true;
				}
				
				// check if move end , end time
				if ( Timer.GetGameTimeSinceStartUp() - m_startMoveTime > 0.5f )
				{
					// stop moving
					m_startMoveTime = 0.0f;
				}
			}
			else
			{
				// Samples only advance when a tilt or move sprite was chosen, so a still cap is
				// compared against its last moving position.
				m_lastPos1 = m_lastPos0;
				m_lastPos0 = transform.position;
				m_lastGetPosTime = Timer.GetGameTimeSinceStartUp();
			}
		}
	}
}
