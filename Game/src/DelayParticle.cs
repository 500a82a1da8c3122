using UnityEngine;

/// <summary>
/// A particle burst that starts at startTime (0 = already started), with the sound played when it
/// starts.
/// </summary>
public class DelayParticle
{
    public string name;
    public ParticleSystem par;
    public float startTime;
    public string audio;
}
