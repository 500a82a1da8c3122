/*
 * Shows only the chapter image at index chapter-1 and hides the rest; SetMask stores the images
 * and applies this immediately, and Update reapplies it.
 */
using UnityEngine;

public class MapMaskManager : SingletonClass<MapMaskManager>
{
    private UnityEngine.UI.RawImage[] m_images;

    public void SetMask(UnityEngine.UI.RawImage[] images)
    {
        m_images = images;
        Update();
    }

    public void Update()
    {
        int curChapter = SingletonClass<CastleMissionManager>.Singleton.CurrentChapter;
        for (int i = 0; m_images != null && i < m_images.Length; i++)
        {
            m_images[i].gameObject.SetActive(i + 1 == curChapter);
        }
    }
}
