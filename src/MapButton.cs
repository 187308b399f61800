/*
 * Drives one map location button. It copies the location's level count, clamped progress,
 * completion, lock and visibility into its UI and animator. It turns UI input into a delayed entry
 * into that location, allowing only one pending entry at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(Animator))]
public class MapButton : MonoBehaviour
{
	public enum InputModes
	{
		Click,
		LongPressOnePressure,
		LongPressTwoPressure
	}
        
	[SerializeField] private MapLocation m_building;
	[SerializeField] private Text m_textLevelsCount;
	[SerializeField] private Text m_textLevelsCompleted;
	[SerializeField] private Image m_imageLevelsProgress;
	[SerializeField] private Image m_imageCompletedMark;
    [SerializeField] private Image m_imageLockMark;

	private IEnumerator m_clickEnum;

	private Animator m_animator;
    private Button m_button;
	private bool m_isPressing = false;

    private readonly int m_locationVisitedParameterHash = Animator.StringToHash("LocationVisited");

    void Awake()
    {
        m_button = GetComponent<Button>();

        m_animator = GetComponent<Animator>();
    }


    // Use this for initialization
    void Start()
    {
        
        UpdateData();
	}

    public void UpdateData()
    {
        // Gives the location a back reference to this button.
        m_building.MapButton = this;

        // Set counter levels
        if (m_building.IsInfinit)
            m_textLevelsCount.text = "-";
        else
            m_textLevelsCount.text = m_building.LevelsCount.ToString();

        // Set progress
        int prog;
        
        // Progress is clamped for finite locations. With 10 levels and progress 12, the text reads
        // "10/" and the fill is 10 / 10 = 1. Infinite locations show "-" and their raw progress.
        if(!m_building.IsInfinit && m_building.Progress > m_building.LevelsCount)
            prog = m_building.LevelsCount;
        else
            prog = m_building.Progress;

        m_textLevelsCompleted.text = prog.ToString() + "/";
        m_imageLevelsProgress.fillAmount = (float)prog/m_building.LevelsCount;
        
        // Set complete mark
        m_imageCompletedMark.enabled = m_building.IsCompleted;

        // Set visible
        gameObject.SetActive(m_building.IsOpen | m_building.IsVisible);

        //Set lock
        m_imageLockMark.enabled = !m_building.IsOpen;

        // Set interactable
        m_button.interactable = m_building.IsOpen;

        UpdateAnimation();
    }

	/// <summary>
	/// The int comes from UI event wiring and is cast to InputModes, so 0 is Click. Long-press
	/// modes are ignored while any tutorial is active.
	/// </summary>
	public void HandleInput(int inputModeInt)
    {
        InputModes inputMode = (InputModes)inputModeInt;

        if (inputMode != InputModes.Click && TutorialBase.IsAnyTutorialsEnable)
            return;

        // A stored coroutine blocks repeated input until the current entry finishes.
        if (m_clickEnum == null)
        {
            m_clickEnum = DoOnClick(inputMode);
            StartCoroutine(m_clickEnum);
        }
    }

    IEnumerator DoOnClick(InputModes inputMode)
    {
        EventManager.SendSimpleEvent(SimpleEvents.Tutorial1);

        // Two end-of-frame waits give the tutorial event's listeners time to react before the
        // location is entered.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        m_building.Enter(inputMode);
        m_clickEnum = null;
    }

    public void OnDrawGizmosSelected()
    {
        if (m_building && m_building.Point)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(m_building.Point.transform.position, 0.35f);
        }
    }

    public void UpdateAnimation()
    {
        m_animator.SetBool(m_locationVisitedParameterHash, m_building.IsVisited);
    }
}
