/*
 * Finds template objects by fixed paths under a game area and hides the power-down template right
 * away. Flower and cream effect prefabs are loaded from Resources on first request and kept for
 * reuse.
 */
using UnityEngine;

public class GridSpritesInstance
{
    public GameObject gridImg = null;
	public GameObject gridInstance = null;
    public Transform multiColorInstance = null;
	public GameObject gridFlashInstance = null;
    public GameObject powerDownInstance = null;
    public GameObject rope = null;

    private GameObject m_flowerInstance = null;
    private GameObject m_creamInstance = null;

    public GridSpritesInstance(GameObject gameAreaObject)
    {
        // Kept as a Transform and not dereferenced, so it stays null if the path is absent.
        multiColorInstance = gameAreaObject.transform.FindChild("CapsPool/MultiColor");
        // Each path from here on must exist, since .gameObject is read on every result.
        gridImg = gameAreaObject.transform.FindChild("GridBgPanel/GameZoneGrid").gameObject;
        
        gridInstance = gameAreaObject.transform.FindChild("GridPool/GridInstance").gameObject;
        gridFlashInstance = gameAreaObject.transform.FindChild("GridPool/GridFlashInstance").gameObject;
        powerDownInstance = gameAreaObject.transform.FindChild("CapsPool/PowerDownInstance").gameObject;
        rope = gameAreaObject.transform.FindChild("CapsPool/Rope").gameObject;
        powerDownInstance.SetActive(false);
    }

    public GameObject GetFlowerInstance()
    {
        // A null result leaves the field null, so the next call loads again.
        if (m_flowerInstance == null)
            m_flowerInstance = Resources.Load("Effects/Flower") as GameObject;

        return m_flowerInstance;
    }
    public GameObject GetCreamInstance()
    {
        if (m_creamInstance == null)
            m_creamInstance = Resources.Load("Effects/Cream") as GameObject;

        return m_creamInstance;
    }
}
