/*
 * A reusable floating-number popup. Init must be called first: it clones a template under the same
 * parent and caches its label and tweens. SetNumber colors the label, places it, restarts the
 * tweens and stamps the start time; IsEnd reports when the alpha tween's duration has passed;
 * SetFree hides the popup and restores the font size. Because this is a struct, copies share the
 * same scene objects but each keeps its own startTime, so it has to be updated in place, for
 * example as an array element, for IsEnd to see the latest start.
 */
using UnityEngine;

struct ShowingNumberEffect
{

    private UILabel label;
    private TweenAlpha tweenAlpha;
    private TweenPosition tweenPos;
    private TweenScale tweenScale;
    private Transform trans;
    private long startTime;

    public void Init(GameObject numInstance)
    {
        GameObject obj = GameObject.Instantiate(numInstance);
        trans = obj.transform;
        trans.parent = numInstance.transform.parent;
        trans.localScale = numInstance.transform.localScale;
        label = trans.GetComponent<UILabel>();
        tweenAlpha = trans.GetComponent<TweenAlpha>();
        tweenPos = trans.GetComponent<TweenPosition>();
        tweenScale = trans.GetComponent<TweenScale>();
    }

    public void SetNumber(int num, int x, int y, TBlockColor color)
    {
        // Each block color gets its own label tint, and any other color falls back to gray.
        switch (color)
        {
            case TBlockColor.Block1:
                label.color = new Color(0.90196078431f, 0.22352941176f, 0.30588235294f); break;
            case TBlockColor.Block2:
                label.color = new Color(0.95294117647f, 0.89019607843f, 0.26666666666f); break;
            case TBlockColor.Block6:
                label.color = new Color(0.89019607843f, 0.89019607843f, 0.89019607843f); break;
            case TBlockColor.Block4:
                label.color = new Color(0.06176470588f, 0.42078431372f, 0.95196078431f); break;
            case TBlockColor.Block5:
                label.color = new Color(0.9009804f, 0.23039216f, 0.8774510f); break;
            case TBlockColor.Block3:
                label.color = new Color(0.16078432f, 0.8156863f, 0.8235294f); break;
            default:
                label.color = new Color(0.39f, 0.39f, 0.39f); break;
        }

        trans.gameObject.SetActive(true);
        // y is negated for UI space, and the tween rises 30 units: with y = 200 it runs from -200
        // to -170.
        tweenPos.from = new Vector3(x, -y);
        tweenPos.to = new Vector3(x, -(y - 30));

        // Rewinding before Play lets a reused popup start its animation from the beginning again.
        tweenPos.ResetToBeginning();
        tweenAlpha.ResetToBeginning();
        tweenScale.ResetToBeginning();
        tweenPos.Play(true);
        tweenAlpha.Play(true);
        tweenScale.Play(true);

        label.text = num.ToString();
        // The start position is set with z at -120.
        trans.localPosition = new Vector3(x, -y, -120);
        startTime = Timer.millisecondNow();
    }

    public void SetFree()
    {
        trans.gameObject.SetActive(false);

        // Restores the default size so that a size given through SetFontSize does not carry over
        // to the next reuse.
        label.fontSize = 35;
    }

    public bool IsEnd()
    {
        // The duration is in seconds and startTime in milliseconds: a 0.8-second fade ends after
        // 800 ms.
        return Timer.millisecondNow() - startTime > tweenAlpha.duration * 1000;
    }

    public void SetFontSize(int size)
    {
        label.fontSize = size;
    }

}
