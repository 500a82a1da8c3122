/// <summary>
/// Holds a stage number together with an image name and text content.
/// </summary>
public class StoryData
{
    public int BlockStage;
    public string Img;
    public string Content;
}
