/*
 * Moves a scene object with the pointer in response to press, release, drag-start and drag-stop
 * events from EventManager, acting only when InputManager reports this component's own game object
 * as the hit object. OnStart picks the object to move (this one or objectToDrag), finds a camera
 * that renders its layer and subscribes the four handlers; OnDestroy unsubscribes them. Press and
 * DragStart save the moved object's local position once, and Release and DragStop put it back.
 * While dragging, Update makes the object follow the mouse each frame, and a press adds
 * DraggingObjectOffset after a delay unless it was released first.
 */
using System;
using UnityEngine;

public class FloatingButton : MonoBehaviour
{
    #region Serialized fields
    [SerializeField] public SimpleEvents pressEvent;
    [SerializeField] public SimpleEvents releaseEvent;
    [SerializeField] public SimpleEvents dragStartEvent;
    [SerializeField] public SimpleEvents dragStopEvent;

    /// <summary>
    /// When false, the saved-position flag is never set, so neither Release nor DragStop moves the
    /// object back.
    /// </summary>
    [SerializeField]
    private bool restorePositionOnDrop = true;

    /// <summary>
    /// When true, objectToDrag is moved instead of this object and its Collider2D is forced on for
    /// the drag; isSelfDragged then reports false.
    /// </summary>
    [SerializeField]
    private bool redefineDragObject = false;

    [SerializeField]
    protected GameObject objectToDrag = null;
    #endregion

    #region Private fields

    private bool isDragging = false;
    /// <summary>
    /// Set in OnStart to the last camera in Camera.allCameras whose culling mask includes the moved
    /// object's layer; Update converts the pointer through it.
    /// </summary>
    private Camera tranformCamera;

    private GameObject draggingObject = null;
    private Vector3 initialLocalPosition;
    /// <summary>
    /// Collider2D enabled state of the moved object captured at DragStart and written back at
    /// DragStop.
    /// </summary>
    private bool prevColliderState;
    private Transform draggingObjectTransform;
    #endregion

    #region Properties
    /// <summary>
    /// Intended for overriding in subclasses. Indicates, whether it could be started dragging at current time.
    /// </summary>
    public virtual bool canBeDragged
    {
        get { return true; }
    }

    /// <summary>
    /// Query for dragging state
    /// </summary>
    public bool isInDraggingState
    {
        get { return isDragging; }
    }

    /// <summary>
    /// Query for self dragged state
    /// </summary>
    public bool isSelfDragged
    {
        get { return !redefineDragObject ? isDragging : false; }
    }

    /// <summary>
    /// Gets or sets the dragging object offset.
    /// </summary>
    /// <value>The dragging object offset.</value>
    public Vector3 DraggingObjectOffset { get; set; }

    /// <summary>
    /// Gets or sets the dragging object offset delay.
    /// </summary>
    /// <value>The dragging object offset delay.</value>
    public float DraggingObjectOffsetDelay { get; set; }
    #endregion

    #region Unity delegates

    private bool m_isPressed;
    /// <summary>
    /// Keeps the first saved position: after a press saves it and the delayed offset shifts the
    /// object, a following DragStart does not overwrite it with the shifted position.
    /// </summary>
    private bool m_isInitialLocalPositionSaved;

    private void Start()
    {
        OnStart();
    }

    protected virtual void OnStart()
    {
        if (redefineDragObject == false)
            draggingObject = gameObject;
        else
            draggingObject = objectToDrag;

        Camera[] allCams = Camera.allCameras;
        // Single bit for the moved object's layer, e.g. layer 8 gives 256, tested against each
        // camera's culling mask.
        int mask = 1 << draggingObject.layer;
        // There is no break, so when several cameras render the layer the last one in the array is
        // kept.
        for (int i = 0; i < allCams.Length; ++i)
        {
            if ((allCams[i].cullingMask & mask) != 0)
            {
                tranformCamera = allCams[i];
            }
        }

        draggingObjectTransform = draggingObject.transform;

        // Subclasses overriding OnStart need to call this base version, or the moved object, the
        // camera and these subscriptions are never set up.
        EventManager.Connect(pressEvent, Press);
        EventManager.Connect(releaseEvent, Release);
        EventManager.Connect(dragStartEvent, DragStart);
        EventManager.Connect(dragStopEvent, DragStop);
    }
        

    private void OnDestroy()
    {
        EventManager.Disconnect(pressEvent, Press);
        EventManager.Disconnect(releaseEvent, Release);
        EventManager.Disconnect(dragStartEvent, DragStart);
        EventManager.Disconnect(dragStopEvent, DragStop);
    }
    #endregion

    #region Gesture Events

    private void Press()
    {
        if (CheckHitObject() == false)
            return;

        m_isPressed = true;
        SaveInitialLocalPosition();
        // The callback reads m_isPressed when it fires, so a Release or DragStop within
        // DraggingObjectOffsetDelay seconds skips the offset; if it was applied, the restore still
        // returns to the position saved before it.
        LeanTween.delayedCall(DraggingObjectOffsetDelay, () =>
        {
            if (m_isPressed)
                draggingObjectTransform.localPosition += DraggingObjectOffset;
        });
    }

    private void Release()
    {
        if (CheckHitObject() == false)
            return;

        m_isPressed = false;
        RestoreInitialLocalPosition();
    }

    private void DragStart()
    {
        if (canBeDragged == false)
            return;

        if (CheckHitObject())
        {
            // Started dragging
            isDragging = true;

            SaveInitialLocalPosition();

            // Only a separate objectToDrag has its collider touched; the previous state is stored
            // first so DragStop can return it.
            if (redefineDragObject && draggingObject.GetComponent<Collider2D>() != null)
            {
                prevColliderState = draggingObject.GetComponent<Collider2D>().enabled;
                draggingObject.GetComponent<Collider2D>().enabled = true;
            }
        }
    }

    private void DragStop()
    {
        // No hit test here, so a drag that ends off the object still restores it; isDragging is
        // cleared even when no drag was active.
        if (isDragging)
        {
            m_isPressed = false;
            RestoreInitialLocalPosition();

            if (redefineDragObject && draggingObject.GetComponent<Collider2D>() != null)
                draggingObject.GetComponent<Collider2D>().enabled = prevColliderState;
        }
        isDragging = false;
    }

    /// <summary>
    /// Updates this instance. Called by Unity
    /// </summary>
    private void Update()
    {
        if (isDragging)
        {
            // Only x and y are taken from the converted point; the object's current z is carried
            // over.
            Vector3 targetPosition = tranformCamera.ScreenToWorldPoint(Input.mousePosition);

            Vector3 position = draggingObjectTransform.position;
            position.x = targetPosition.x;
            position.y = targetPosition.y;

            // x and y are reset from the pointer each frame before the offset is added, so the x
            // and y offset does not pile up across frames.
            draggingObjectTransform.position = position + DraggingObjectOffset;
        }
    }

    private void SaveInitialLocalPosition()
    {
        if (restorePositionOnDrop && m_isInitialLocalPositionSaved == false)
        {
            initialLocalPosition = draggingObjectTransform.localPosition;
            m_isInitialLocalPositionSaved = true;
        }
    }

    private void RestoreInitialLocalPosition()
    {
        if (restorePositionOnDrop && m_isInitialLocalPositionSaved)
        {
            draggingObjectTransform.localPosition = initialLocalPosition;
            m_isInitialLocalPositionSaved = false;
        }
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Determines whether [is hit object] [the specified hit object]. For hit testing.
    /// </summary>
    /// <returns>
    /// <c>true</c> if [is hit object] [the specified hit object]; otherwise, <c>false</c>.
    /// </returns>
    private bool CheckHitObject()
    {
        // Always tests this component's own game object, even when objectToDrag is the one being
        // moved.
        return InputManager.Instance.HitObject.Equals(gameObject);
    }
    #endregion
}
