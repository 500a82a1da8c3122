/*
 * Instantiates a particle prefab from the Resources path under this object and keeps its
 * ParticleSystem stopped.
 */
using UnityEngine;

[AddComponentMenu("Game/ParticleLoader")]
public class ParticleLoader : MonoBehaviour
{
    public ParticleSystem particle { get; private set; }
    [HideInInspector]
    public string path;

    void Start()
    {
    }

    /// <summary>
    /// particle stays null until Load runs.
    /// </summary>
    public void Load()
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        GameObject obj = MapUtil.CopyObject(prefab, transform);
        obj.transform.localPosition = Vector3.zero;
        particle = obj.GetComponent<ParticleSystem>();
        particle.Stop();
    }
}
