/// <summary>
/// Companion of FlyEffectManager, created with it by FlyEffectManager.CheckInit. The fly effects
/// keep all their state in FlyEffectManager, so it holds nothing.
/// </summary>
public class EffectAnimationManager
{
}
