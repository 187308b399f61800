/*
 * Plays a gift delivery animation when a map gift purchase event arrives. A helicopter flies
 * vertically past the player avatar, and when it reaches the avatar's height a parachute appears
 * there and shrinks away while the helicopter keeps climbing. The two flight legs split a fixed
 * total time. When the parachute finishes, a gift-dropped event is broadcast.
 */
using UnityEngine;

public class GiftController : MonoBehaviour
{
    [SerializeField] private GameObject m_pickupGiftIcon;
    [SerializeField]
    private RectTransform m_helicopter;

    [SerializeField]
    private RectTransform m_parachute;

    private const float helicopterFullTime = 2f;
    private const float parachuteAnimTime = 3;

    private void Awake()
    {
        EventManager.Connect(SimpleEvents.MapGiftBought, StartGiftAnimation);

        // Both sprites stay hidden until a purchase event starts the animation.
        m_helicopter.gameObject.SetActive(false);
        m_parachute.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        EventManager.Disconnect(SimpleEvents.MapGiftBought, StartGiftAnimation);
    }

    private void StartGiftAnimation()
    {
        var avatar = MapManager.Instance.PlayerAvatar.GetComponent<RectTransform>();
        if (avatar != null)
        {
            m_helicopter.gameObject.SetActive(true);

            var avatarPos = avatar.anchoredPosition;

            var heliStartPos = avatarPos;
            var canvas = m_helicopter.GetComponentInParent<Canvas>();
            var canvasShift = canvas.GetComponent<RectTransform>();
            // Start and end heights come from the canvas rect offsets and are pushed one
            // helicopter height further out, so the flight begins and ends beyond the canvas
            // edges.
            heliStartPos.y = canvasShift.offsetMin.y - m_helicopter.rect.height;
            
            var heliDstPos = heliStartPos;
            heliDstPos.y = canvasShift.offsetMax.y + m_helicopter.rect.height;

            m_helicopter.anchoredPosition = heliStartPos;

            // The first leg gets a share of the total time in proportion to its distance. With a
            // start of -600, an end of 600 and the avatar at 0, it takes 2 * 600 / 1200 = 1
            // second, leaving 1 second for the second leg.
            var timeToAvatar = helicopterFullTime * (avatarPos.y - heliStartPos.y) / (heliDstPos.y - heliStartPos.y);

            var heliSoundPlayer = m_helicopter.GetComponent<AudioPlayRepeat>();
            // The helicopter is hidden when its repeating sound ends, not when its tween
            // completes.
            heliSoundPlayer.Play(()=> m_helicopter.gameObject.SetActive(false));
                  
            runHelicopterAnimation(heliStartPos.y, avatarPos.y, timeToAvatar, ()=> {
                runParachuteAnimation(avatarPos);
                runHelicopterAnimation(avatarPos.y, heliDstPos.y, helicopterFullTime - timeToAvatar, null);
            });

            Debug.Log("!!!");
        }
    }

    private void runHelicopterAnimation(float srcY, float dstY, float time, System.Action onComplete)
    {
        LeanTween.value(m_helicopter.gameObject, (float val) =>
        {
            var newPos = m_helicopter.anchoredPosition;
            newPos.y = val;
            m_helicopter.anchoredPosition = newPos;
        }, srcY, dstY, time).setOnComplete(onComplete);
    }


    private void runParachuteAnimation(Vector3 anchoredPosition)
    {
        m_parachute.gameObject.SetActive(true);
        var parachuteSoundPlayer = m_parachute.GetComponent<AudioPlayRepeat>();
        parachuteSoundPlayer.Play();

        m_parachute.anchoredPosition = anchoredPosition;
        m_parachute.transform.localScale = Vector3.one;
        Vector2 initialSize = m_parachute.sizeDelta;

        LeanTween.value(m_parachute.gameObject, (float value) =>
        {
            // The tween value runs from 1 to 0, so size and rotation angle shrink together to
            // zero. The size is restored on completion so the next drop starts full size.
            m_parachute.sizeDelta = initialSize * value;
            Quaternion quaternion = new Quaternion();
            quaternion.SetEulerRotation(0, 0, 1.57f * value);
            m_parachute.transform.localRotation = quaternion;
        }, 1f, 0f, parachuteAnimTime).setOnComplete(() =>
        {
            m_parachute.gameObject.SetActive(false);
            m_parachute.sizeDelta = initialSize;
            EventManager.SendSimpleEvent(SimpleEvents.MapGiftDropped);
        }); 
    }
}
