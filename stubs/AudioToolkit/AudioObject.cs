// Stand-in for the Audio Toolkit's AudioObject: one playing sound, known by its audio ID.
public class AudioObject
{
    public AudioObject(string audioID)
    {
        this.audioID = audioID;
    }

    public string audioID { get; }
}
