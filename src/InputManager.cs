/*
 * Turns primary mouse button or touch input into press, release, click, long-press and drag events
 * for scene objects that carry an InputHandler, and ignores the pointer while it is over Unity UI.
 * Each time the pointer goes down or up, every registered camera casts a ray, and the hit with the
 * smallest z becomes the target. On the release that ends a drag, the next hit becomes the drop
 * target. Update tracks one press at a time through the press object, press time and press
 * position, and it routes every event through HandleEvent, which also raises IsHandling until the
 * end of the frame of the release.
 */
using UnityEngine;
using System.Collections.Generic;


public class InputManager : MonoBehaviour
{
    public float m_clickDuration = 0.2f;
    public int m_dragThreshold = 5;

    [SerializeField]
    private float m_longPressDuration = 1f;

    /// <summary>
    /// Object under the pointer at the last press or release; null when nothing was hit or the
    /// pointer was over UI.
    /// </summary>
    private GameObject m_hitObject;
    /// <summary>
    /// Object hit when the current press began; comparing it with m_hitObject tells a click apart
    /// from a release elsewhere.
    /// </summary>
    private GameObject m_hitObjectPress;
    /// <summary>
    /// Second hit in z order, filled only on the release that ends a drag.
    /// </summary>
    private GameObject m_hitObjectDropTarget;
    private float m_pressTime;
    /// <summary>
    /// Raised once an InputHandler receives an event during this press; long-press and drag
    /// detection run only while it is set.
    /// </summary>
    private bool m_isHandling;
    private bool m_isDragging;
    private List<InputCamera> m_cameras = new List<InputCamera>();
    private Vector3 m_lastPressPosition;
    private bool m_wasLongPress;


    public GameObject HitObject
    {
        get
        {
            return m_hitObject;
        }
    }

    public GameObject DropTargetObject
    {
        get
        {
            return m_hitObjectDropTarget;
        }
    }

    public bool IsHandling
    {
        get
        {
            return m_isHandling;
        }
    }

    private static InputManager m_instance;

    public static InputManager Instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// A second instance only logs an error; the first stays registered and the second component is
    /// not removed.
    /// </summary>
    private void Awake()
    {
        if (m_instance)
        {
            Debug.LogError("Attempt to initialize singleton " + name + " second time.");
        }
        else
        {
            m_instance = this;
        }
    }

    /// <summary>
    /// Keeps m_cameras in ascending Camera.depth order; every InputCamera must sit on an object
    /// that has a Camera.
    /// </summary>
    public void AddInputCamera(InputCamera inputCamera)
    {
        m_cameras.Add(inputCamera);

        // sort by depth
        m_cameras.Sort(delegate(InputCamera x, InputCamera y)
        {
            return x.GetComponent<Camera>().depth.CompareTo(y.GetComponent<Camera>().depth);
        });
    }

    public bool RemoveInputCamera(InputCamera inputCamera)
    {
        bool res = m_cameras.Remove(inputCamera);

        // sort by depth
        m_cameras.Sort(delegate(InputCamera x, InputCamera y)
        {
            return x.GetComponent<Camera>().depth.CompareTo(y.GetComponent<Camera>().depth);
        });

        return res;
    }

    /// <summary>
    /// Check if pointer(mouse, touch) pressed this frame
    /// </summary>
    /// <returns></returns>
    public static bool PointerPressed()
    {
        // True only in the frame the primary button is released.
        if (Input.GetMouseButtonUp(0))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Collects the colliders hit by both the 3D and the 2D raycast along the camera ray, skipping
    /// objects already listed, so an object reached from several cameras appears once.
    /// </summary>
    private void UodateHitObjectsList(List<GameObject> list, Camera camera, Vector3 screenPos)
    {
        Ray ray = camera.ScreenPointToRay(screenPos);
        RaycastHit[] hits = Physics.RaycastAll(ray);
        RaycastHit2D[] hits2D = Physics2D.GetRayIntersectionAll(ray);

        foreach (RaycastHit hit in hits)
        {
            if (hit.collider != null && !list.Contains(hit.collider.gameObject))
            {
                list.Add(hit.collider.gameObject);
            }
        }
        foreach (RaycastHit2D hit in hits2D)
        {
            if (hit.collider != null && !list.Contains(hit.collider.gameObject))
            {
                list.Add(hit.collider.gameObject);
            }
        }
    }

    private void UpdateHitObject(Vector3 screenPos, bool updateDragNDropTarget)
    {
        m_hitObject = null;
        m_hitObjectDropTarget = null;
        
        // Both fields were cleared first, so a pointer over UI leaves no target.
        if (IsPointerOverUnityUI())
        {
            return;
        }

        List<GameObject> hitObjects = new List<GameObject>();

        // get all hitObjects
        int i = m_cameras.Count;
        // Walks the depth-sorted list backwards, from the highest camera depth down.
        while (--i >= 0)
        {
            UodateHitObjectsList(hitObjects, m_cameras[i].GetComponent<Camera>(), screenPos);
        }

        if (hitObjects.Count == 0)
        {
            return;
        }

        // sort by depth
        hitObjects.Sort(delegate(GameObject a, GameObject b)
        {
            // Ascending z, so hitObjects[0] has the smallest z; hits at z 2 and z -1 give target z
            // -1 and, when asked for, drop target z 2.
            if (a.transform.position.z < b.transform.position.z)
            {
                return -1;
            }
            else if (a.transform.position.z > b.transform.position.z)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        });

        m_hitObject = hitObjects[0];
        if (updateDragNDropTarget && hitObjects.Count > 1)
        {
            m_hitObjectDropTarget = hitObjects[1];
        }
    }

    /// <summary>
    /// Only objects with an InputHandler receive events, and only then is m_isHandling raised.
    /// </summary>
    private void HandleEvent(GameObject targetObject, InputHandler.InputEvent inEvent)
    {
        if (targetObject)
        {
            InputHandler inputHandler = targetObject.GetComponent<InputHandler>();
            if (inputHandler)
            {
                m_isHandling = true;
                inputHandler.HandleEvent(inEvent);
            }
        }
    }

    public bool IsPointerOverUnityUI()
    {
        bool isPointerOverUnityUI = false;

        // On mobile it runs a full UI raycast at the pointer, because the no-argument
        // IsPointerOverGameObject checks the mouse pointer; any UI raycast target counts.
        if (Application.isMobilePlatform)
        {
            UnityEngine.EventSystems.PointerEventData pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            pointer.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            List<UnityEngine.EventSystems.RaycastResult> raycastResults = new List<UnityEngine.EventSystems.RaycastResult>();
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointer, raycastResults);
            isPointerOverUnityUI = raycastResults.Count > 0;
        }
        else
        {
            isPointerOverUnityUI = UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();
        }

        return isPointerOverUnityUI;
    }

    void Update()
    {
        // button down
        if (Input.GetMouseButtonDown(0))
        {
            UpdateHitObject(Input.mousePosition, false);

            // UpdateHitObject already returned early here, but this return also skips recording
            // the press, so no click, long press or drag can follow.
            if (IsPointerOverUnityUI())
            {
                return;
            }

            m_hitObjectPress = m_hitObject;
            m_pressTime = Time.time;
            m_lastPressPosition = Input.mousePosition;

            HandleEvent(m_hitObject, InputHandler.InputEvent.Press);
        }

        // button up
        if (Input.GetMouseButtonUp(0))
        {
            // Releasing over UI is ignored unless the press reached an InputHandler, so a press,
            // long press or drag that ends over UI still gets its Release and cleanup.
            if(IsPointerOverUnityUI() && !m_isHandling)
            {
                return;
            }

            UpdateHitObject(Input.mousePosition, m_isDragging);

            HandleEvent(m_hitObject, InputHandler.InputEvent.Release);

            // This also fires when the release hits nothing, since m_hitObject is then null.
            if(m_hitObject != m_hitObjectPress)
            {
                HandleEvent(m_hitObjectPress, InputHandler.InputEvent.ReleaseOutside);
            }

            // With the default 0.2 s, a press at 1.00 s released on the same object at 1.15 s is a
            // click; released at 1.25 s it is not.
            if (!m_wasLongPress && m_hitObject == m_hitObjectPress && (Time.time - m_pressTime) < m_clickDuration)
            {
                HandleEvent(m_hitObject, InputHandler.InputEvent.Click);
            }

            if (m_isDragging)
            {
                m_isDragging = false;
                // The drop target receives DragDrop before the dragged object receives DragStop.
                HandleEvent(m_hitObjectDropTarget, InputHandler.InputEvent.DragDrop);
                HandleEvent(m_hitObjectPress, InputHandler.InputEvent.DragStop);
            }

            m_wasLongPress = false;
            // Deferred to the end of the frame so scripts that run later in this frame still see
            // IsHandling as true.
            StartCoroutine(ResetHandling());
        }

        // mouse dragging
        if (Input.GetMouseButton(0) && m_isHandling && !m_isDragging)
        {
            if (IsPointerOverUnityUI())
            {
                return;
            }

            // Fires at most once per press, on the first frame the hold reaches
            // m_longPressDuration.
            if (!m_wasLongPress && m_hitObject == m_hitObjectPress && (Time.time - m_pressTime) >= m_longPressDuration)
            {
                m_wasLongPress = true;
                HandleEvent(m_hitObject, InputHandler.InputEvent.LongPress);
            }

            // Distance in pixels from the press point; with threshold 5, a move of (3,4) has
            // length 5 and is no drag, while (4,4) has about 5.66 and starts one. Once dragging
            // starts this block stops running, so no long press can follow.
            if ((Input.mousePosition - m_lastPressPosition).magnitude > m_dragThreshold)
            {
                m_isDragging = true;
                HandleEvent(m_hitObject, InputHandler.InputEvent.DragStart);
            }
        }



    }

    private System.Collections.IEnumerator ResetHandling()
    {
        yield return new WaitForEndOfFrame();

        m_isHandling = false;
    }
}
