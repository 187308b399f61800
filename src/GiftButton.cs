/*
 * Shows a free-gift marker on a button while DialogBuyGift reports a free gift available. A
 * coroutine started in OnEnable and stopped in OnDisable polls the dialog once a second,
 * activating the image and scaling it up when a gift appears, and scaling it down then
 * deactivating it when the gift is gone. Clicking opens that dialog with an empty callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GiftButton : MonoBehaviour
{
    [SerializeField]
    private Image m_freeGiftImage;
    [SerializeField]
    private float m_freeGiftImageAnimTime = 0.5f;
    [SerializeField]
    private LeanTweenType m_freeGiftImageAnimEase = LeanTweenType.easeInOutBack;

    private DialogBuyGift m_dialogBuyGift;
    private Coroutine m_checkFreeGiftCoroutine;

    private void Awake()
    {
        m_dialogBuyGift = DialogManager.Instance.GetDialog<DialogBuyGift>();
        // Starting at zero scale and inactive lets the first positive check animate the marker in
        // from nothing.
        m_freeGiftImage.transform.localScale = Vector3.zero;
        m_freeGiftImage.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        m_checkFreeGiftCoroutine = StartCoroutine(CheckFreeGiftCoroutine());
    }

    private void OnDisable()
    {
        if (m_checkFreeGiftCoroutine != null)
        {
            StopCoroutine(m_checkFreeGiftCoroutine);
            m_checkFreeGiftCoroutine = null;
        }
    }

    private IEnumerator CheckFreeGiftCoroutine()
    {
        while (true)
        {
            // The image's activeSelf is the tracked state, so each change of availability starts
            // one tween rather than one per poll.
            if (m_dialogBuyGift.FreeGiftAvailable && !m_freeGiftImage.gameObject.activeSelf)
            {
                m_freeGiftImage.gameObject.SetActive(true);
                LeanTween.scale(m_freeGiftImage.gameObject, Vector3.one, m_freeGiftImageAnimTime).setEase(m_freeGiftImageAnimEase);
            }
            else if (!m_dialogBuyGift.FreeGiftAvailable && m_freeGiftImage.gameObject.activeSelf)
            {
                LeanTween.scale(m_freeGiftImage.gameObject, Vector3.zero, m_freeGiftImageAnimTime).setEase(m_freeGiftImageAnimEase)
                    .setOnComplete(() =>
                {
                    m_freeGiftImage.gameObject.SetActive(false);
                });
            }
            // Polling once a second means the marker can trail a change in availability by up to a
            // second.
            yield return new WaitForSeconds(1.0f);
        }
    }

    public void OnClick()
    {
        DialogBuyGift dialogBuyGift = DialogManager.Instance.GetDialog<DialogBuyGift>();
        dialogBuyGift.Open(() => { });
    }
}
