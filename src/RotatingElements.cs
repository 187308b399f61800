/*
 * Places its child objects evenly on a circle around itself. It turns that circle when the user
 * drags across it, or scrolls it at a fixed rate to bring a chosen child to a given angle. Drag
 * tracking starts and stops on events. Update turns pointer movement between frames into an angle
 * added to angleOffset, and UpdatePositions lays the children out from that offset. Children with
 * a FloatingButton that are being dragged on their own keep their position unless a full layout is
 * forced.
 */
using UnityEngine;

public class RotatingElements : MonoBehaviour
{
    public float radius;
    /// <summary>
    /// Angle in radians of the first child, measured from the local x axis. Each following child
    /// sits a further 2π divided by the child count along.
    /// </summary>
    public float angleOffset;

    [SerializeField]
    private float scrollDegPerSecond = 10;

    public bool DisableRotation
    {
        get { return disableRotation; }
        set { disableRotation = value; }
    }

    /// <summary>
    /// Offset used at the last layout, so Update lays out again only when the offset has changed.
    /// </summary>
    private float prevAngleOffset;

    private bool isDragging;
    private Vector3 prevMousePos;
    /// <summary>
    /// Screen distance from the center to the top of the circle plus one child's width. Pointer
    /// positions farther out than this are ignored.
    /// </summary>
    private float wheelSizeInPxels;
    private Camera tranformCamera;

    private bool isInScrolling;
    private float scrollingTargetAngle;

    /// <summary>
    /// Scroll speed in radians, derived once in Awake from scrollDegPerSecond.
    /// </summary>
    private float scrollRadPerSecond;
    private float scrollPrevTime;

    [SerializeField]
    private bool disableRotation = false;

    private void Awake()
    {
        scrollRadPerSecond = scrollDegPerSecond * Mathf.Deg2Rad;

        // Picks a camera that renders this object's layer. If several do, the last one in the list
        // wins.
        Camera[] allCams = Camera.allCameras;
        int parentLayerMask = 1 << gameObject.layer;
        for (int i = 0; i < allCams.Length; ++i)
        {
            if ((allCams[i].cullingMask & parentLayerMask) != 0)
                tranformCamera = allCams[i];
        }

        // The width of the first child, taken from its renderer or else its 2D collider, pads the
        // drag area. The object must have at least one child here.
        GameObject childOne = transform.GetChild(0).gameObject;

        float childWidth = 0;
        if (childOne.GetComponent<Renderer>() != null)
        {
            childWidth = childOne.GetComponent<Renderer>().bounds.size.x;
        }
        else
        {
            childWidth = childOne.GetComponent<Collider2D>().GetBoundsSize().x;
        }

        Vector3 wheelTopWorldPos = transform.position;
        wheelTopWorldPos.y = wheelTopWorldPos.y + radius + childWidth;
        wheelSizeInPxels = (tranformCamera.WorldToScreenPoint(wheelTopWorldPos) - tranformCamera.WorldToScreenPoint(transform.position)).magnitude;
        UpdatePositions(true);
    }

    private void Start()
    {
        // These handlers are removed again in OnDestroy.
        EventManager.Connect(SimpleEvents.M3BonusWheelDragStart, DragStart);
        EventManager.Connect(SimpleEvents.M3BonusWheelDragStop, DragStop);
    }

    private void OnDestroy()
    {
        EventManager.Disconnect(SimpleEvents.M3BonusWheelDragStart, DragStart);
        EventManager.Disconnect(SimpleEvents.M3BonusWheelDragStop, DragStop);
    }

    private void Update()
    {
        if (isDragging)
        {
            // prevMousePos is updated only while the pointer is inside the wheel. A pointer that
            // leaves and returns is therefore measured from its last position inside.
            if (prevMousePos != Input.mousePosition)
            {
                Vector3 objScreenPos = tranformCamera.WorldToScreenPoint(transform.position);

                Vector3 prevMouseDir = prevMousePos - objScreenPos;
                Vector3 curMouseDir = Input.mousePosition - objScreenPos;

                if (curMouseDir.magnitude < wheelSizeInPxels)
                {
                    // Drags are ignored during a scripted scroll or while rotation is disabled,
                    // but the pointer position is still tracked.
                    if (!isInScrolling && !disableRotation)
                    {
                        prevMouseDir.Normalize();
                        curMouseDir.Normalize();

                        // rotate from cur dir to prev dir (at first) (based on 2.2.b second version - old)
                        // http://stackoverflow.com/questions/5188561/signed-angle-between-two-3d-vectors-with-same-origin-within-the-same-plane
                        float cross = curMouseDir.x * prevMouseDir.y - curMouseDir.y * prevMouseDir.x;

                        // acos(a.b / |a||b|) = angle between a and b
                        float dotVal = Vector3.Dot(curMouseDir, prevMouseDir);
                        // Rounding can push the dot product of unit vectors slightly outside the
                        // range -1 to 1, where Acos returns NaN.
                        if (dotVal > 1.0f) 
                            dotVal = 1.0f;
                        else if (dotVal < -1.0f) 
                            dotVal = -1.0f;
                        float angle = Mathf.Acos(dotVal);

                        // Acos only gives 0 to π, so the sign of the cross product sets the
                        // direction. For example, moving from (1,0) to (0,1) gives cross -1, which
                        // keeps +π/2 and turns the wheel counterclockwise.
                        if (cross > 0)
                            angle = -angle;

                        angleOffset += angle;
                    }

                    prevMousePos = Input.mousePosition;
                }
            }
        }

        if (isInScrolling)
        {
            // The scroll ends on an exact match, or snaps to the target once within 0.01 radians.
            if (Mathf.Approximately(scrollingTargetAngle, angleOffset))
            {
                isInScrolling = false;
            }
            else if (Mathf.Abs(scrollingTargetAngle - angleOffset) < 0.01f)
            {
                angleOffset = scrollingTargetAngle;
                isInScrolling = false;
            }
            else
            {
                // Elapsed time is measured from scrollPrevTime; e.g. at 10° per second, 0.1 s
                // moves about 0.0175 radians. The step is capped at the remaining gap so it never
                // overshoots.
                float frameAngle = scrollRadPerSecond * (Time.time - scrollPrevTime);
                scrollPrevTime = Time.time;

                if (frameAngle > Mathf.Abs(scrollingTargetAngle - angleOffset))
                    frameAngle = Mathf.Abs(scrollingTargetAngle - angleOffset);

                angleOffset += Mathf.Sign(scrollingTargetAngle - angleOffset) * frameAngle;
            }
        }

        if (prevAngleOffset != angleOffset)
            UpdatePositions(false);
    }

    private void UpdatePositions(bool forceAllElements)
    {
        int objCount = transform.childCount;
        // Children are spaced evenly; e.g. 4 children sit π/2 apart starting at angleOffset. Each
        // child's z position is kept.
        float oneObjAngle = 2 * Mathf.PI / objCount;
        float cumulativeAngle = angleOffset;
        for (int i = 0; i < objCount; ++i)
        {
            Vector3 newPos = transform.GetChild(i).localPosition;
            newPos.x = radius * Mathf.Cos(cumulativeAngle);
            newPos.y = radius * Mathf.Sin(cumulativeAngle);

            GameObject childObj = transform.GetChild(i).gameObject;
            FloatingButton childDragging = childObj.GetComponent<FloatingButton>();
            // A child dragged on its own is left in place unless forceAllElements is set, as it is
            // in Awake and DragStop.
            if (forceAllElements || childDragging == null || !childDragging.isSelfDragged)
                childObj.transform.localPosition = newPos;

            cumulativeAngle += oneObjAngle;
        }

        prevAngleOffset = angleOffset;
    }

    /// <summary>
    /// Takes degrees in the convention of getCurrentObjectAngle. An immediate move lays out at
    /// once. Otherwise Update scrolls toward angleOffset plus the difference.
    /// </summary>
    public void RotateToTargetAngle(float angleDeg, GameObject target, bool immidiate)
    {
        // The target must be a descendant of this wheel; anything else is logged and ignored.
        if (!target.transform.IsChildOf(transform))
        {
            Debug.LogError("Target object is not a child of RotatingElements wheel.");
            return;
        }

        float targetAngle = angleDeg * Mathf.Deg2Rad;
        float currentObjAngle = getCurrentObjectAngle(target.transform);
        float diffAngle = targetAngle - currentObjAngle;
        if (Mathf.Approximately(diffAngle, 0))
            return;

        if (immidiate)
        {
            angleOffset += diffAngle;
            UpdatePositions(false);
        }
        else
        {
            isInScrolling = true;
            scrollPrevTime = Time.time;
            scrollingTargetAngle = angleOffset + diffAngle;
        }
    }

    /// <summary>
    /// Returns a child's angle in radians, measured counterclockwise from the circle's left point,
    /// from -π to π. Position (-r,0) gives 0, (0,-r) gives π/2, and (0,r) gives -π/2. The sign
    /// comes from y, because Acos of x alone cannot tell above from below.
    /// </summary>
    private float getCurrentObjectAngle(Transform objTransform)
    {
        float objAngle;
        Vector3 pos = objTransform.localPosition;
        objAngle = Mathf.Acos(pos.x / -radius);
        return objTransform.localPosition.y >= 0 ? -objAngle : objAngle;
    }

    /// <summary>
    /// Records the pointer so the first drag frame measures from here, then announces that dragging
    /// started.
    /// </summary>
    private void DragStart() 
    {
        isDragging = true;
        prevMousePos = Input.mousePosition;
        EventManager.SendSimpleEvent(SimpleEvents.M3BonusWheelDragStarted);
    }

    /// <summary>
    /// Ending a drag forces a full layout, which snaps back any child that was moved on its own.
    /// </summary>
    private void DragStop()
    {
        isDragging = false;
        UpdatePositions(true);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(transform.position, radius);
    }
}
