/*
 * Shows a gift counter button whose state follows the pending gift count in game progress, and
 * moves those gifts into the inventory when pressed. It refreshes on the gift-dropped and
 * gift-consumed events. It pops in with an elastic scale whenever enabled and scales out before
 * hiding once no gifts remain.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiftPickupButton : MonoBehaviour
{
    [SerializeField] private Text m_text;
    [SerializeField] private GameObject m_backSmall;
    [SerializeField] private GameObject m_backBig;
    [SerializeField] private RectTransform m_avatar;
    
    private void Awake()
    {
        // These handlers are connected before the object may deactivate itself, so a later drop
        // event can still reactivate it.
        EventManager.Connect(SimpleEvents.MapGiftConsumed, UpdateButtonState);
        EventManager.Connect(SimpleEvents.MapGiftDropped, UpdateButtonState);

        if (GameProgress.Instance.GiftCount <= 0)
        {
            // Deactivating inside Awake means OnEnable's pop-in does not run until gifts arrive.
            gameObject.SetActive(false);
        }
        else
        {
            UpdateButtonState();
        }
    }

    private void OnDestroy()
    {
        EventManager.Disconnect(SimpleEvents.MapGiftConsumed, UpdateButtonState);
        EventManager.Disconnect(SimpleEvents.MapGiftDropped, UpdateButtonState);
    }

    public void UpdateButtonState()
    {
        int giftCount = GameProgress.Instance.GiftCount;
        if (giftCount <= 0)
        {
            LeanTween.scale(gameObject, Vector3.zero, 0.5f).setEase(LeanTweenType.easeInOutElastic).setOnComplete(() => {
                gameObject.SetActive(false);
                // The scale is reset to one after hiding so the object is not left collapsed.
                // OnEnable zeroes it again before popping in.
                gameObject.transform.localScale = Vector3.one;
            });
            return;
		}
        else if (giftCount == 1)
		{
            gameObject.SetActive(true);
            // Exactly one gift uses the small backing, and two or more use the big one.
            m_backSmall.SetActive(true);
            m_backBig.SetActive(false);
        }
        else
		{
            gameObject.SetActive(true);
            m_backSmall.SetActive(false);
            m_backBig.SetActive(true);
        }
        UpdateGiftNum();
        UpdateButtonPosition();
    }

    private void UpdateGiftNum()
    {
        int giftCount = GameProgress.Instance.GiftCount;
        m_text.text = giftCount.ToString();
    }

    private void UpdateButtonPosition()
    {
    }

    private void OnEnable()
	{
        UpdateGiftNum();
        gameObject.transform.localScale = Vector3.zero;
        LeanTween.scale(gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeInOutElastic);
    }

    public void PickupGift() 
    {
        // Every pending gift is added first, and only then is the whole pending set consumed.
        foreach (var gift in GameProgress.Instance.Gifts)
		    Inventory.Instance.AddItem(gift.Key, gift.Value);

        GameProgress.Instance.ConsumeGifts();
    }
}
