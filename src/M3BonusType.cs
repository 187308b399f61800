/*
 * Drives one bonus: its type, a price label kept in step with the game's bonus cost, and a set of
 * sounds played when it is applied. Awake caches the label's TextMesh, and Start writes the
 * current cost and builds the random clip picker. While the component is enabled it listens for
 * BonusCostChangedEvent and updates the label only for events about its own type.
 */
using UnityEngine;
using Assets.Scripts.Utils;

public class M3BonusType : MonoBehaviour {

    public class BonusCostChangedEvent
    {
        /// <summary>
        /// Event payload carrying which bonus changed and its new cost.
        /// </summary>
        public BonusCostChangedEvent(BonusType bonusType, float cost)
        {
            BonusType = bonusType;
            Cost = cost;
        }

        public BonusType BonusType { get; private set; }
        public float Cost { get; private set; }
    }

    public enum BonusType
    {
        Bomb,
        Clock,
        CrowBar,
        Mat,
        Retort,
        Telekinesis
    }

    [SerializeField]
    private BonusType bonusType;

    public BonusType Bonus
    {
        get { return bonusType; }
    }

    [SerializeField]
    private GameObject bonusPriceObject;

    [SerializeField]
    private AudioClip[] m_applyClips;
    private RandomizeListChoice<AudioClip[]> m_applyClipsRnd;

    public AudioClip ApplyClipRandom
    {
        // Valid only after Start has created the picker.
        get { return m_applyClips[m_applyClipsRnd.GetRandomIndex(false)]; }
    }

    private TextMesh m_textMesh;

    private void Awake()
    {
        // Cached in Awake rather than Start because cost events can arrive as soon as OnEnable
        // connects the handler, before Start runs.
        m_textMesh = bonusPriceObject.GetComponent<TextMesh>();
    }

	void Start () 
    {
        float bonusCost = MatchThemUp.Instance.GetBonusCost(bonusType);
        m_textMesh.text = bonusCost.ToString();

        m_applyClipsRnd = new RandomizeListChoice<AudioClip[]>(m_applyClips);
	}

    private void OnEnable()
    {
        EventManager.Connect<BonusCostChangedEvent>(OnBonusCostChanged);
    }

    private void OnDisable()
    {
        EventManager.Disconnect<BonusCostChangedEvent>(OnBonusCostChanged);
    }

    private void OnBonusCostChanged(BonusCostChangedEvent bonusCostChangedEvent)
    {
        // Every bonus receives every cost event, so events for other types are ignored here.
        if (bonusCostChangedEvent.BonusType == bonusType)
        {
            m_textMesh.text = bonusCostChangedEvent.Cost.ToString();
        }
    }
}
