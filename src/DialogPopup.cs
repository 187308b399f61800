/*
 * Shows a tooltip-style popup beside a linked object. The popup grows out of that object's
 * position and settles above or below it, clamped inside the screen horizontally. Open needs
 * LinkedGameObject set first: it converts the linked object's world position into this transform's
 * local space as the start point, makes the image and text transparent, then hands over to the
 * base dialog. The open animation runs as a coroutine that measures the popup at full scale,
 * restores the saved colours and tweens scale and position together. Close shrinks the popup and
 * clears the text and linked object once the close time has passed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DialogPopup : DialogBase
{
    [SerializeField]
    private Image m_imageCtl;
    [SerializeField]
    private Text m_textCtl;

    /// <summary>
    /// Colours captured by MakeInvisible and put back by MakeVisible, so they hold meaningful
    /// values only between those two calls.
    /// </summary>
    private Color m_imageSavedColor;
    private Color m_textSavedColor;
    private RectTransform m_animTargetRectTrans;

    public string Text
    {
        get { return m_textCtl.text; }
        set { m_textCtl.text = value; }
    }

    public GameObject LinkedGameObject { get; set; }

    protected override void Awake()
    {
        base.Awake();
        // Cached once so the open coroutine can measure the popup's world-space size on every
        // open.
        m_animTargetRectTrans = m_animTarget.GetComponent<RectTransform>();
    }

    public override void Open(Action onClose)
    {
        if (!IsOpen)
        {
            // The clearing left from the last close must not clear the new text and linked object.
            LeanTween.cancel(gameObject);
            m_initialPosition = transform.InverseTransformPoint(LinkedGameObject.transform.position);
            MakeInvisible();
            base.Open(onClose);
        }
    }

    public override void Close()
    {
        if (IsOpen)
        {
            base.Close();
            if (m_animTarget)
            {
                LeanTween.scale(m_animTarget, Vector3.zero, m_closeTime).setEase(m_closeTween).setUseEstimatedTime(m_useRealtime);
            }
            // Tied to gameObject so the LeanTween.cancel in Open can drop this reset if the popup
            // reopens before the close time runs out.
            LeanTween.delayedCall(gameObject, m_closeTime, () => 
            {
                Text = string.Empty;
                LinkedGameObject = null;
            });
        }
    }

    private void MakeInvisible()
    {
        m_imageSavedColor = m_imageCtl.color;
        m_textSavedColor = m_textCtl.color;
        // A default Color is all zero, alpha included, so both controls become fully transparent
        // while the popup is measured.
        m_imageCtl.color = new Color();
        m_textCtl.color = new Color();
    }

    private void MakeVisible()
    {
        m_imageCtl.color = m_imageSavedColor;
        m_textCtl.color = m_textSavedColor;
    }

    protected override void AnimTargetOpenAnimation()
    {
        StartCoroutine(AnimTargetOpenAnimationCoroutine());
    }

    private IEnumerator AnimTargetOpenAnimationCoroutine()
    {
        // The popup is put at full scale for one frame so layout settles and the world corners
        // give its real size; it stays transparent meanwhile.
        m_animTarget.transform.localScale = Vector3.one;

        float targetXPos = 0;
        float targetYPos = 0;

        yield return null;

        Vector3[] animTargetCorners = new Vector3[4];
        m_animTargetRectTrans.GetWorldCorners(animTargetCorners);

        // Corners run bottom-left, top-left, top-right, bottom-right, so index 3 minus 0 gives
        // width and 1 minus 0 gives height.
        Vector2 animTargetWorldSize = new Vector2(animTargetCorners[3].x - animTargetCorners[0].x, animTargetCorners[1].y - animTargetCorners[0].y);
        Vector2 animTargetWorldHalfSize = animTargetWorldSize / 2;

        MakeVisible();
        m_animTarget.transform.localPosition = m_initialPosition;
        m_animTarget.transform.localScale = Vector3.zero;

        Vector3[] linkedGameObjCorners = LinkedGameObject.GetWorldCorners();
        float calculatedMaxYScreenPoint = Camera.main.WorldToScreenPoint(new Vector2(0, linkedGameObjCorners[1].y + animTargetWorldSize.y)).y;

        // The popup goes above the linked object when that object's top edge plus the popup height
        // still maps inside the screen, otherwise below. For example, a top edge at y 2 and a
        // popup height of 1 checks y 3, and if that fits the popup centres at 2.5.
        if (Screen.height >= calculatedMaxYScreenPoint)
        {
            targetYPos = linkedGameObjCorners[1].y + animTargetWorldHalfSize.y;
        }
        else
        {
            targetYPos = linkedGameObjCorners[0].y - animTargetWorldHalfSize.y;
        }

        float linkedGameObjXCenter = linkedGameObjCorners[0].x + (linkedGameObjCorners[3].x - linkedGameObjCorners[0].x) / 2;
        float calculatedMinXScreenPoint = Camera.main.WorldToScreenPoint(new Vector2(linkedGameObjXCenter - animTargetWorldHalfSize.x, 0)).x;

        // Horizontally the popup centres on the linked object unless an edge would leave the
        // screen, in which case it is pinned flush to the left or right screen edge.
        if (calculatedMinXScreenPoint < 0)
        {
            targetXPos = Camera.main.ScreenToWorldPoint(Vector2.zero).x + animTargetWorldHalfSize.x;
        }
        else
        {
            float calculatedMaxXScreenPoint = Camera.main.WorldToScreenPoint(new Vector2(linkedGameObjXCenter + animTargetWorldHalfSize.x, 0)).x;
            if (calculatedMaxXScreenPoint > Screen.width)
            {
                targetXPos = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, 0)).x - animTargetWorldHalfSize.x;
            }
            else
            {
                targetXPos = linkedGameObjXCenter;
            }
        }

        Vector2 targetPosition = new Vector2(targetXPos, targetYPos);
        LeanTween.scale(m_animTarget, Vector3.one, m_openTime).setEase(m_openTween).setDelay(OverlayDelay()).setUseEstimatedTime(m_useRealtime);

        // The world target is converted into this transform's local space because moveLocal works
        // in local coordinates, the same space as m_initialPosition.
        LeanTween.moveLocal(m_animTarget, transform.InverseTransformPoint(targetPosition), m_openTime)
         .setEase(m_openTween)
         .setDelay(OverlayDelay()).setUseEstimatedTime(m_useRealtime);
    }

}
