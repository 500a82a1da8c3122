/*
 * Pans and zooms the map from EasyTouch gestures. Handlers are added in Start and removed in
 * OnDestroy. A pinch changes zoom within 0.55 to 1.0 and recomputes the pan limits, and a touch
 * start stops any glide. Update moves the map by a decaying glide speed, clamps it to limits
 * derived from the image size, screen rect and scale, then copies position and scale to an
 * optional follower.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;

public partial class MapDrag : MonoBehaviour
{
    /// <summary>
    /// When true, Update skips both the clamping and the follower copy.
    /// </summary>
    public bool ignorEdge = false;
    public Transform editTransform;
    // Zoom
    private float zoomMax = 1.0f;
    private float zoomMin = 0.55f;

    // Accelecration
    private bool isAcceleration = false;
    private Vector3 speedVec;
    // speed 
    private float speed;
    /// <summary>
    /// The rate at which speed drops per second while gliding; the glide stops once speed goes
    /// below zero.
    /// </summary>
    private float acceleration;
    /// <summary>
    /// Deceleration of the glide after a swipe; the swipe code sets acceleration to it.
    /// </summary>
    private const float GlideDeceleration = 5000;
    // zoom
    public float zoom;

    // Edge area
    private float left;
    private float right;
    private float top;
    private float bottom;

    // Map image
    private RectTransform image;
    // map world rect for calculate edge.
    private RectTransform mapRect;

	void Start()
    {
        EasyTouch.On_TouchStart += OnTouchStart;
        EasyTouch.On_Swipe += OnSwipe;
        EasyTouch.On_SwipeEnd += OnSwipeEnd;
        EasyTouch.On_PinchIn += OnPinchIn;
        EasyTouch.On_PinchOut += OnPinchOut;

        GameObject map = GameObject.FindGameObjectWithTag("MapRoot");
        mapRect = map.GetComponent<RectTransform>();
        // Get current map image
        image = MapGlobal.StaticTerrainLayer.GetChild(0).GetComponent<RectTransform>();

        // The starting scale comes from the serialized zoom, and the edges are computed after it
        // because they depend on scale.
        transform.localScale = new Vector3(zoom, zoom, 1);

        UpdateEdge();
    }

    // When drag begin, stop accecration
    void OnTouchStart(Gesture ges)
    {
        isAcceleration = false;
    }

    void OnDestroy()
    {
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_Swipe -= OnSwipe;
        EasyTouch.On_SwipeEnd -= OnSwipeEnd;
        EasyTouch.On_PinchIn -= OnPinchIn;
        EasyTouch.On_PinchOut -= OnPinchOut;
    }
	
	// Update is called once per frame
	void Update()
    {
        if (isAcceleration)
        {
            // Position moves along speedVec at speed per second, and speed falls linearly: at an
            // acceleration of 5000, a speed of 1000 lasts 0.2 s.
            transform.localPosition += Time.deltaTime * speed * speedVec;

            speed -= acceleration * Time.deltaTime;
            if (speed < 0)
            {
                isAcceleration = false;
            }
        }

        // Edge handle. ignorEdge use for demo.
        if (ignorEdge)
        {
            return;
        }
        // left and bottom are upper limits and top and right are lower limits; when the scaled map
        // is smaller than the screen, the later right and bottom checks win.
        if (transform.localPosition.x > left)
        {
            transform.localPosition = new Vector3(left, transform.localPosition.y);
        }
        if (transform.localPosition.y < top)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, top);
        }
        if (transform.localPosition.x < right)
        {
            transform.localPosition = new Vector3(right, transform.localPosition.y);
        }
        if (transform.localPosition.y > bottom)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, bottom);
        }

        // Follower
        if(editTransform != null)
        {
            // Copied after clamping, so the follower matches what is shown.
            editTransform.localPosition = transform.localPosition;
            editTransform.localScale = transform.localScale;
        }

    }

    // Recalc edge value
    private void UpdateEdge()
    {
        float scale = transform.localScale.x;
        // screenWidth/2 and screenHeight/2
        float screenHalfWidth = mapRect.rect.width / 2;
        float screenHalfHeight = mapRect.rect.height / 2;
        // image local pos
        Vector3 imgPos = image.transform.localPosition + image.transform.parent.localPosition;
        // The limits put an image edge on a screen edge: an image at 0, width 2000, scale 0.5 and
        // screen width 800 gives left 100 and right -100.
        left = (-imgPos.x + image.rect.width / 2) * scale - screenHalfWidth;
        right = (-imgPos.x - image.rect.width / 2) * scale + screenHalfWidth;
        top = (-imgPos.y - image.rect.height / 2) * scale + screenHalfHeight;
        bottom = (-imgPos.y + image.rect.height / 2) * scale - screenHalfHeight;
    }

    // Zoom
    void OnPinchIn(Gesture ges)
    {
        if(!MapGlobal.MapEnable)
        {
            return;
        }
        // The step scales with pinch delta and frame time: a delta of 20 at 0.02 s changes zoom by
        // 0.01 before clamping.
        float zoomStep = (ges.deltaPinch * Time.deltaTime) / 40;
        zoom -= zoomStep;
        if(zoom < zoomMin)
        {
            zoom = zoomMin;
        }
        if(zoom > zoomMax)
        {
            zoom = zoomMax;
        }
        UpdateZoom();
    }

    void OnPinchOut(Gesture ges)
    {
        if(!MapGlobal.MapEnable)
        {
            return;
        }

        float zoomStep = (ges.deltaPinch * Time.deltaTime) / 40;
        zoom += zoomStep;
        if(zoom < zoomMin)
        {
            zoom = zoomMin;
        }
        if(zoom > zoomMax)
        {
            zoom = zoomMax;
        }
        UpdateZoom();
    }

    public void UpdateZoom()
    {
        // The edges are recomputed on every zoom change because the limits scale with the map.
        transform.localScale = new Vector3(zoom, zoom, 1);
        UpdateEdge();
    }
}
