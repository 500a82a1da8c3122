/*
 * Shows a speech bubble for a role in one of three text boxes, picked by the dialog's character
 * count, with lower cut-offs for Chinese. Start fills the box transforms that SetDialog switches.
 * SetDialog hides every box, records each box's background width and shows only the chosen one.
 * Every frame, Update moves the bubble to the role and clamps it in map-scaled units so the chosen
 * box stays on screen.
 */
using UnityEngine;

public class MainRoleDialog : MonoBehaviour
{
    public Transform roleTransform;
    public Transform[] textTrans;
	public UnityEngine.UI.Text[] labelTypes;
    public float screenX;
    public float screenY;

    private float[] dialogLength;
    private float curDialogLength;
    private float yOffset;
    private float bgHalfHeight;

    // Find dialog objects
	void Start ()
    {
	    // Each label's parent is the box that gets shown or hidden, so textTrans lines up index
	    // for index with labelTypes.
	    textTrans = new Transform[labelTypes.Length];
        for (int i = 0; i < labelTypes.Length; ++i)
        {
			textTrans[i] = labelTypes[i].transform.parent;
        }
	}

    public void SetDialog(string dialog)
    {
        dialogLength = new float[labelTypes.Length];
        for(int i = 0; i < labelTypes.Length; ++i)
        {
            RectTransform bgTrans = labelTypes[i].transform.parent.FindChild<RectTransform>("BG");
            // Get dialog length in pixel.
            dialogLength[i] = bgTrans.rect.width;

            textTrans[i].gameObject.SetActive(false);
            // Both values are overwritten on every pass, so Update uses the last box's vertical
            // offset and half height.
            yOffset = bgTrans.parent.localPosition.y + bgTrans.transform.localPosition.y;
            bgHalfHeight = bgTrans.rect.height / 2;
        }

        if(GameEnviroment.Instance.CurLanguage == Language.Chinese || GameEnviroment.Instance.CurLanguage == Language.ChineseTraditional)
        {
            // For Chinese, under 6 characters uses box 0, 6 to 9 uses box 1, and 10 or more uses
            // box 2; other languages switch at 10 and 19.
            if(dialog.Length < 6)
            {
                textTrans[0].gameObject.SetActive(true);
                labelTypes[0].text = dialog;
                curDialogLength = dialogLength[0];
            }
            else if (dialog.Length < 10)
            {
                textTrans[1].gameObject.SetActive(true);
                labelTypes[1].text = dialog;
                curDialogLength = dialogLength[1];
            }
            else
            {
                textTrans[2].gameObject.SetActive(true);
                labelTypes[2].text = dialog;
                curDialogLength = dialogLength[2];
            }
        }
        else
        {
            if (dialog.Length < 10)
            {
                textTrans[0].gameObject.SetActive(true);
                labelTypes[0].text = dialog;
                curDialogLength = dialogLength[0];
            }
            else if (dialog.Length < 19)
            {
                textTrans[1].gameObject.SetActive(true);
                labelTypes[1].text = dialog;
                curDialogLength = dialogLength[1];
            }
            else
            {
                textTrans[2].gameObject.SetActive(true);
                labelTypes[2].text = dialog;
                curDialogLength = dialogLength[2];
            }
        }
    }

    // Update layout, keep dialog always in the screen area.
    void Update()
    {
        // Statics position in myself
        transform.position = roleTransform.position;
        // Get scale
        var mapScale = MapGlobal.MapTerrain.transform.localScale.x;
        // Get map position
        var mapPos = MapGlobal.MapTerrain.transform.localPosition;
        // Position in relative scale.
        var absolutePos = transform.localPosition + mapPos / mapScale;
        
        float x = absolutePos.x;
        float y = absolutePos.y;
        // The half screen sizes are divided by the map scale to match absolutePos units: a width
        // of 1280 at scale 0.5 gives 1280.
        float halfScreenWidth = CastleApplication.Singleton.Width / 2 / mapScale;
        float halfScreenHeight = CastleApplication.Singleton.Height / 2 / mapScale;
        float dialogWidth = curDialogLength;
        if (x < -halfScreenWidth)
        {
            x = -halfScreenWidth;
        }
        // The bubble extends right from x, so when the box is wider than the screen this
        // right-hand check overrides the left clamp.
        if(x + dialogWidth > halfScreenWidth)
        {
            x = -dialogWidth + halfScreenWidth;
        }

        float dialogHalfHeight = bgHalfHeight;
        if(y + yOffset - dialogHalfHeight < -halfScreenHeight)
        {
            y = -yOffset + dialogHalfHeight - halfScreenHeight;
        }
        if (y + yOffset + dialogHalfHeight > halfScreenHeight)
        {
            y = -yOffset - dialogHalfHeight + halfScreenHeight;

        }
        // The map offset is taken out again, turning the clamped position back into local
        // coordinates.
        transform.localPosition = new Vector3(x - mapPos.x / mapScale, y - mapPos.y / mapScale, 0);
    }
}
