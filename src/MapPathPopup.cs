/*
 * Pops up a price panel for moving along a map path and starting a level. It shows the energy and
 * fullness costs and colors each red when the player could not afford it. Show fills in and
 * animates the panel only when it is hidden; Hide cancels the animation and deactivates the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapPathPopup : MonoBehaviour
{
    [SerializeField]
    private Text m_textEnergyPrice;

    [SerializeField]
    private Text m_textFullnessPrice;

    [SerializeField]
    private Text m_textStartEnergyPrice;

    [SerializeField]
    private Text m_textStartFullnessPrice;

    [SerializeField]
    private AudioClip m_openClip;

    /// <summary>
    /// Normal text color, taken from the energy price text in Awake and used for every affordable
    /// price.
    /// </summary>
    private Color m_textColorDefault;

    private void Awake()
    {
        m_textColorDefault = m_textEnergyPrice.color;
    }

    public void Show(int locationBasePrice, float pathLength, Vector3 position)
    {
        // Ignored while already visible, so repeated calls neither move the popup nor replay the
        // animation and sound.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            transform.position = position;

            var levelEnergyPrice = GamePlayer.Instance.CharacterParams.GetPathEnergyPrice(pathLength);
            var levelFullnessPrice = GamePlayer.Instance.CharacterParams.GetPathFullnessPrice(pathLength);
            var startLevelEnergyPrice = GamePlayer.Instance.CharacterParams.GetStartLevelEnergyPrice(locationBasePrice);
            var startLevelFullnessPrice = GamePlayer.Instance.CharacterParams.GetStartLevelFullnessPrice(locationBasePrice);
        
            m_textEnergyPrice.text = "-" + levelEnergyPrice;
            // Red also when the price equals the current amount, so the player must have more than
            // the price.
            m_textEnergyPrice.color = levelEnergyPrice >= GamePlayer.Instance.Energy ? Color.red : m_textColorDefault;

            m_textFullnessPrice.text = "-" + levelFullnessPrice;
            m_textFullnessPrice.color = levelFullnessPrice >= GamePlayer.Instance.Fullness ? Color.red : m_textColorDefault;

            m_textStartEnergyPrice.text = "-" + startLevelEnergyPrice;
            // Start prices are checked together with the path price, since both are paid; e.g. a
            // path price of 3 plus a start price of 5 against energy 8 shows red.
            m_textStartEnergyPrice.color = levelEnergyPrice + startLevelEnergyPrice >= GamePlayer.Instance.Energy ? Color.red : m_textColorDefault;

            m_textStartFullnessPrice.text = "-" + startLevelFullnessPrice;
            m_textStartFullnessPrice.color = levelFullnessPrice + startLevelFullnessPrice >= GamePlayer.Instance.Fullness ? Color.red : m_textColorDefault;

            // Starts from zero scale in x and y and grows to full size with an overshooting ease.
            transform.localScale = new Vector3(0f, 0f, 1f);
            LeanTween 
                .scale(gameObject, Vector3.one, 0.5f)
                .setEase(LeanTweenType.easeInOutBack);

            AudioManager.PlaySfx(m_openClip);
        }
    }

    /// <summary>
    /// Cancelling first stops a running grow tween from acting on the hidden object.
    /// </summary>
    public void Hide()
    {
        if (gameObject.activeSelf)
        {
            LeanTween.cancel(gameObject);
            gameObject.SetActive(false);
        }
    }
}
