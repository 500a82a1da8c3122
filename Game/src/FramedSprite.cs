/*
 * Cycles a UISprite through frames named prefix plus 1 to frameCount, at frameRate frames per
 * second. Each instance starts at a random offset, so instances are out of step. With bLoop off,
 * it stops on a fixed frame.
 */
using UnityEngine;

public class FramedSprite : MonoBehaviour {
    public string prefix;
    public int frameCount;
    public float frameRate;

    UISprite m_sprite;
    float m_lastFrameTime;
    int curFrame;
    int randFrameStart;
    string defaultSprite;
    public bool bLoop = true;
	void Start () {
        m_sprite = GetComponent<UISprite>();
        m_lastFrameTime = Timer.GetSysTimeSinceStartUp();
        randFrameStart = Random.Range(0, 8);
        defaultSprite = prefix + 4;
	}
	
    public void ResetToBeginningPos()
    {
        curFrame = 0;
    }

	// Update is called once per frame
	void Update ()
    {
        // When not looping, it stops after frameCount minus one advances and from then on shows
        // the sprite with suffix 4.
        if (!bLoop && curFrame + 1 >= frameCount)
        {
            m_sprite.spriteName = defaultSprite;
            return;
        }
        if (Timer.GetSysTimeSinceStartUp() - m_lastFrameTime > 1.0f / frameRate)
        {
            m_lastFrameTime = Timer.GetSysTimeSinceStartUp();
            ++curFrame;
            // For example, with 6 frames, offset 5 and curFrame 3, (3+5)%6 is 2, so the sprite is
            // prefix3.
            int frame = (curFrame + randFrameStart) % frameCount;
            m_sprite.spriteName = prefix + (frame + 1);
        }
	}


}
