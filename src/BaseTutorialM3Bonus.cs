/*
 * Runs a tutorial for one match-3 bonus type, and subclasses supply only that type. While the
 * tutorial is unfinished, Start turns the bonus panel to that bonus and makes it free. OnDestroy
 * restores the cost read at start and resumes gameplay if this tutorial paused it. ClickBonusStep
 * pauses play and moves the click rect onto the bonus button before running the shared step.
 */
using UnityEngine;

/// <summary>
/// Base class for Tutorials of match-3 Bonuses.
/// </summary>
public abstract class BaseTutorialM3Bonus : TutorialBase
{
    private float m_initialBonusCost;
    private bool m_wasPaused;
    private Bonuses m_bonuses;
    private M3BonusType m_m3BonusType;

    /// <summary>
    /// Type of Bonus shown by The Tutorial.
    /// </summary>
    protected abstract M3BonusType.BonusType BonusType { get; }

    protected override void Start()
    {
        // The cost is read before it is set to zero, so OnDestroy can put the original value back.
        m_initialBonusCost = MatchThemUp.Instance.GetBonusCost(BonusType);
        if (!IsComplete)
        {
            m_bonuses = FindObjectOfType<Bonuses>();
            m_m3BonusType = m_bonuses.M3BonusesTypes.Find(b => b.Bonus == BonusType);
            m_bonuses.RotateToBonusType(m_m3BonusType);
            MatchThemUp.Instance.SetBonusCost(BonusType, 0f);
        }

        base.Start();
    }

    public void ClickBonusStep()
    {
        PauseGameplay();

        CurrentStep.m_clickRect.position = m_m3BonusType.transform.position;
        // The dialog moves to world x 0 at the click rect's height.
        CurrentStep.m_dialog.position = new Vector3(0f, CurrentStep.m_clickRect.position.y);

        StartCoroutine(SimpleStep(CurrentStep));
    }

    private void OnDestroy()
    {
        UnpauseGameplay();

        if (MatchThemUp.Instance != null)
        {
            MatchThemUp.Instance.SetBonusCost(BonusType, m_initialBonusCost);
        }
    }

    protected void PauseGameplay()
    {
        MatchThemUp.Instance.PauseGameplay();
        m_wasPaused = true;
    }

    protected void UnpauseGameplay()
    {
        // Gameplay resumes only if this tutorial paused it, and only while a MatchThemUp instance
        // still exists.
        if (m_wasPaused && MatchThemUp.Instance != null)
        {
            MatchThemUp.Instance.UnpauseGameplay();
        }
    }
}
