using System.Collections.Generic;

/// <summary>
/// Which pet scores from which block colour.
/// </summary>
public class PetManager : SingletonClass<PetManager>
{
    private Dictionary<TBlockColor, PetEnum> m_scoreColors = new Dictionary<TBlockColor, PetEnum>();

    public void AddPetScoreColorMapping(TBlockColor color, PetEnum pet)
    {
        m_scoreColors[color] = pet;
    }
}
