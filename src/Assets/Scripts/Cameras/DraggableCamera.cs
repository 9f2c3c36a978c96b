/*
 * Drives the main orthographic camera from static state: one-finger drags pan it, two-finger
 * pinches zoom it between MIN_ZOOM and a map-derived maximum, and scroll requests glide it toward
 * a target. Reset has to run before Update, because it fetches the force script, restores the
 * saved size and sets the view limits and maximum zoom that Update relies on. Update runs once per
 * frame. Each move or zoom is followed by ScreenAlign, which pushes the camera back so the screen
 * edges stay inside the limits. Zoom changes are written to player prefs so the size survives
 * between sessions.
 */
using UnityEngine;

public class DraggableCamera
{
    private const string CAMERA_PREF_KEY = "CAMERA_SIZE";
    private const float MIN_ZOOM = 7.0f;
    /// <summary>
    /// Any size below this value is eased back up to it each frame, so MIN_ZOOM is only held while
    /// a pinch keeps pushing it there.
    /// </summary>
    private const float impulseZoom = 7.5f;
    private const float SCROLL_SPEED = 2.0f;

    /// <summary>
    /// The two tracked touches, kept across frames until they turn invalid; the first drives
    /// panning and both together drive pinching.
    /// </summary>
    private static InputEvent evt1;
    private static InputEvent evt2;
    /// <summary>
    /// Pinch baseline, taken when a pinch starts; later frames scale initialZoom by the change in
    /// squared finger distance.
    /// </summary>
    private static float initialDistanceSq;
    /// <summary>
    /// Set while input is disabled, so the first two-finger frame after re-enabling takes a fresh
    /// baseline instead of scaling from a stale one.
    /// </summary>
    private static bool recentlyDisabled;
    private static float initialZoom;
    private static float maxZoom;
    private static Vector3 scrollTo;
    private static bool zoomCameraIn;
    /// <summary>
    /// Seconds of glide left; it counts down in unscaled time, and any touch sets it to zero.
    /// </summary>
    private static float scrollTimeLeft;
    private static CameraForceScript cfScript;

    private static bool isDisabled = false;

    /// <summary>
    /// Takes the map's extents in scaled units and keeps the smaller of the two limits, so neither
    /// axis can show beyond the map. Example: horizontal 3200 with GetWidth 1600 and GetHeight 900
    /// gives 3200/200/1600*900 = 9; vertical 2400 gives 12; maxZoom becomes 9.
    /// </summary>
    public static void CalcMaxZoom(float horizontalSize, float verticalSize)
    {
        float maxVertical = verticalSize / 200f;
        // Multiplying by height over width turns the horizontal limit into the vertical measure
        // that orthographicSize uses.
        float maxHorizontal = horizontalSize / 
            200f / 
            Element.GUICamera.GetWidth *
            Element.GUICamera.GetHeight;

        maxZoom = Mathf.Min(maxVertical, maxHorizontal);
    }

    public static float GetZoomPercent()
    {
        // Linear position of the current size between MIN_ZOOM and maxZoom; with maxZoom 11, a
        // size of 9 gives 0.5, and out-of-range sizes are clamped to 0..1.
        return Mathf.Clamp01((CameraElement.MainCameraComponent.orthographicSize - MIN_ZOOM) / (maxZoom - MIN_ZOOM));
    }

    public static bool IsDisabled
    {
        get 
        { 
            return isDisabled; 
        }
    }


    public static void Reset ()
    {
        cfScript = CameraElement.MainCameraComponent.GetComponent<CameraForceScript>();
        isDisabled = false;
        evt1 = InputManager.alwaysInvalidEvent;
        evt2 = InputManager.alwaysInvalidEvent;
        initialDistanceSq = 0;
        recentlyDisabled = false;
        // Falls back to a size of 8 when no size has been saved.
        CameraElement.MainCameraComponent.orthographicSize = PlayerPrefs.GetFloat(CAMERA_PREF_KEY, 8.0f);
        // the view stays over the map: its corners as the tiles are laid
        Isometric.leftViewLimit = Isometric.MapToScreen(0, 0).x;
        Isometric.rightViewLimit = Isometric.MapToScreen(Map.MapWidth, Map.MapHeight).x;
        Isometric.topViewLimit = Isometric.MapToScreen(Map.MapWidth, 0).y;
        Isometric.bottomViewLimit = Isometric.MapToScreen(0, Map.MapHeight).y;
        // The limits are divided by Isometric.scale before being passed on, so CalcMaxZoom works
        // in unscaled units.
        CalcMaxZoom((Isometric.rightViewLimit - Isometric.leftViewLimit) / Isometric.scale, (Isometric.topViewLimit - Isometric.bottomViewLimit) / Isometric.scale);
		FocusCameraOnTile(Map.MapWidth / 2, Map.MapHeight / 2);
	}

    public static void FocusCameraOnTile(int x, int y)
    {
        // Snaps at once and keeps the camera's z; the alignment that follows may stop the tile
        // from being centred near the map's edges.
        Vector2 position = Isometric.MapToScreen(x, y);
        CameraElement.MainCameraComponent.transform.position = new Vector3(
            position.x,
            position.y,
            CameraElement.MainCameraComponent.transform.position.z
        );
        ScreenAlign ();
    }

    public static void ScrollCameraToTile(int x, int y, bool zoomIn = false)
    {
        Vector2 position = Isometric.MapToScreen(x, y);
        scrollTo = new Vector3(
            position.x,
            position.y,
            CameraElement.MainCameraComponent.transform.position.z
        );

        zoomCameraIn = zoomIn;
        // Only sets the target; Update does the moving for up to 7 seconds unless a touch cancels
        // it.
        scrollTimeLeft = 7.0f;
    }

    public static void ScrollCameraToPosition(Vector2 position, bool zoomIn = false)
    {
        scrollTo = new Vector3(
            position.x,
            position.y,
            CameraElement.MainCameraComponent.transform.position.z
        );

        zoomCameraIn = zoomIn;
        scrollTimeLeft = 7.0f;
    }

    public static void Disable()
    {
        isDisabled = true;
    }

    public static void Enable()
    {
        isDisabled = false;
    }

    private static void ScreenAlign()
    {
        ScreenAlignX();
        ScreenAlignY();
    }

    public static bool ScreenAlignX()
    {
        bool moved = false;
        // Screen corners in world space; their distance past a limit is how far the camera must
        // shift.
        Vector2 botLeft = CameraElement.MainCameraComponent.ScreenToWorldPoint(Vector2.zero);
        Vector2 topRight = CameraElement.MainCameraComponent.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));
        
        if (botLeft.x < Isometric.leftViewLimit)
        {
            float newX = CameraElement.MainCameraComponent.ScreenToWorldPoint(
                new Vector2(Screen.width / 2, 0)).x;
            // The screen centre minus the left edge is half the view width. Example: left edge at
            // -2, centre at 3, limit 0 gives newX = 0 + 5 = 5.
            newX = Isometric.leftViewLimit + (newX - botLeft.x);
            CameraElement.MainCameraComponent.transform.position = new Vector3(
                newX,
                CameraElement.MainCameraComponent.transform.position.y,
                CameraElement.MainCameraComponent.transform.position.z
            );
            moved = true;
        }
        
        if (topRight.x > Isometric.rightViewLimit)
        {
            float newX = CameraElement.MainCameraComponent.ScreenToWorldPoint(
                new Vector2(Screen.width / 2, 0)).x;
            newX = Isometric.rightViewLimit - (topRight.x - newX);
            CameraElement.MainCameraComponent.transform.position = new Vector3(
                newX,
                CameraElement.MainCameraComponent.transform.position.y,
                CameraElement.MainCameraComponent.transform.position.z
            );
            moved = true;
        }
        return moved;
    }

    public static bool ScreenAlignY()
    {
        bool moved = false;
        Vector2 botLeft = CameraElement.MainCameraComponent.ScreenToWorldPoint(Vector2.zero);
        Vector2 topRight = CameraElement.MainCameraComponent.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));

        if (botLeft.y < Isometric.bottomViewLimit)
        {
            float newY = CameraElement.MainCameraComponent.ScreenToWorldPoint(
                new Vector2(0, Screen.height / 2)).y;
            newY = Isometric.bottomViewLimit + (newY - botLeft.y);
            CameraElement.MainCameraComponent.transform.position = new Vector3(
                CameraElement.MainCameraComponent.transform.position.x,
                newY,
                CameraElement.MainCameraComponent.transform.position.z
            );
            moved = true;
        }
        
        if (topRight.y > Isometric.topViewLimit)
        {
            float newY = CameraElement.MainCameraComponent.ScreenToWorldPoint(
                new Vector2(0, Screen.height / 2)).y;
            newY = Isometric.topViewLimit - (topRight.y - newY);
            CameraElement.MainCameraComponent.transform.position = new Vector3(
                CameraElement.MainCameraComponent.transform.position.x,
                newY,
                CameraElement.MainCameraComponent.transform.position.z
            );
            moved = true;
        }
        return moved;
    }

    public static void Update()
    {
        // Outside the normal view, nothing runs, including touch tracking.
        if (Main.CurrView != ViewType.Normal)
            return;

        if (CameraElement.MainCameraComponent.orthographicSize < impulseZoom)
        {
            ImpulseCammera();
        }

        if (scrollTimeLeft > 0.0f)
        {
            scrollTimeLeft -= Time.unscaledDeltaTime;
            // Each frame closes a dt*2 share of the remaining gap, giving an ease-out; at 60 fps
            // that is about 3.3% per frame.
            CameraElement.MainCameraComponent.transform.position += 
                (scrollTo - CameraElement.MainCameraComponent.transform.position) *
                Time.unscaledDeltaTime * SCROLL_SPEED;

            if (zoomCameraIn)
            {
                float zoom = CameraElement.MainCameraComponent.orthographicSize;
                // Moves 5% of the way toward impulseZoom per frame during the glide.
                zoom = Mathf.Lerp(zoom, impulseZoom, 0.05f);
                PlayerPrefs.SetFloat(CAMERA_PREF_KEY, zoom);
                CameraElement.MainCameraComponent.orthographicSize = zoom;
            }
            ScreenAlign();
        }

        // With no first touch, new events 0 and 1 fill both slots. While the first touch persists,
        // a newly arriving touch, read as event 0, fills the empty second slot.
        if (!evt1.isValid())
        {
            evt1 = InputManager.Instance.GetNewEventByNumber(0);
            if (!evt2.isValid())
            {
                evt2 = InputManager.Instance.GetNewEventByNumber(1);
            }
        }
        else
        {
            if (!evt2.isValid())
            {
                evt2 = InputManager.Instance.GetNewEventByNumber(0);
            }
        }

        // Events are still tracked while disabled, so touches that started then are known once
        // input returns.
        if (isDisabled)
        {
            recentlyDisabled = true;
            return;
        }

        if (evt1.isValid())
        {
            scrollTimeLeft = 0.0f;

            if (evt2.isValid())
            {
                // The baseline is retaken when either finger lands, so lifting and replacing a
                // finger does not make the zoom jump.
                if (evt1.onDown() || evt2.onDown() || recentlyDisabled)
                {
                    recentlyDisabled = false;
                    initialDistanceSq = distSquare(evt1.getPosition(), evt2.getPosition());
                    initialZoom = CameraElement.MainCameraComponent.orthographicSize;
                }
                else if (evt1.onHold () && evt2.onHold ())
                {
                    float currentDistanceSq = distSquare(evt1.getPosition(), evt2.getPosition());

                    // Squared distances make the zoom scale with the square of the spread ratio.
                    // Example: fingers at 100 then 200 apart give 10000/40000 = 0.25, so a size of
                    // 8 becomes 2 and is clamped to 7.
                    float percent = initialDistanceSq / currentDistanceSq;
                    float zoom = initialZoom * percent;
                    if (zoom > maxZoom)
                    {
                        zoom = maxZoom;
                    }
                    if (zoom < MIN_ZOOM)
                    {
                        zoom = MIN_ZOOM;
                    }

                    CameraElement.MainCameraComponent.orthographicSize = zoom;
                    PlayerPrefs.SetFloat(CAMERA_PREF_KEY, zoom);
                    // Zooming clears any drag state held by the force script.
                    cfScript.ClearDrag();
                    ScreenAlign();
                }
            }
            else
            {

                if (evt1.onHold())
                {
                    // The difference between ray origins at the current and previous touch points
                    // is the finger's world-space motion; subtracting it makes the map follow the
                    // finger.
                    Vector2 drag = CameraElement.MainCameraComponent.ScreenPointToRay(evt1.getPosition()).origin -
                        CameraElement.MainCameraComponent.ScreenPointToRay(evt1.getPreviousPosition()).origin;

                    CameraElement.MainCameraComponent.transform.position = new Vector3(
                        CameraElement.MainCameraComponent.transform.position.x - drag.x,
                        CameraElement.MainCameraComponent.transform.position.y - drag.y,
                        CameraElement.MainCameraComponent.transform.position.z
                    );
                    ScreenAlign();
                }
                else if (evt1.onDown())
                {
                    // Drag start and end are passed to the force script only on frames without a
                    // hold.
                    cfScript.DragStarted();
                }
                else if (evt1.onUp())
                {
                    cfScript.DragEnded();
                }
            }

        }
    }

    /// <summary>
    /// Returns the squared distance and skips the square root, since the pinch only needs a ratio.
    /// </summary>
    public static float distSquare(Vector2 v1, Vector2 v2)
    {
        float deltaX = v2.x - v1.x;
        float deltaY = v2.y - v1.y;

        return (deltaX * deltaX + deltaY * deltaY);
    }

    private static void ImpulseCammera()
    {
        float zoom = CameraElement.MainCameraComponent.orthographicSize;
        // Closes dt*4 of the gap each frame; once past the threshold it is set exactly, so the
        // easing ends instead of creeping forever.
        zoom = Mathf.Lerp(zoom, impulseZoom, Time.unscaledDeltaTime * 4);
        if (zoom >= 7.4962497f)
            zoom = impulseZoom;

        PlayerPrefs.SetFloat(CAMERA_PREF_KEY, zoom);
        CameraElement.MainCameraComponent.orthographicSize = zoom;

        ScreenAlign();
    }
}
