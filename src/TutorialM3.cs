/*
 * Match-3 tutorial that hides the object tagged PauseButton while it runs and shows it again on
 * destroy. ClickCellStep pauses gameplay before the shared step, and destruction resumes play only
 * if that happened.
 */
using UnityEngine;

public class TutorialM3 : TutorialBase 
{
    private GameObject m_pauseButton;
	private bool m_wasPaused;
    
    protected override void Start()
    {
        base.Start();

        m_pauseButton = GameObject.FindGameObjectWithTag("PauseButton");
        if (m_pauseButton)
        {
            m_pauseButton.SetActive(false);
        }
    }

    public void ClickCellStep()
    {
        MatchThemUp.Instance.PauseGameplay();
        m_wasPaused = true;

        StartCoroutine(SimpleStep(CurrentStep));
    }

    private void OnDestroy()
    {
        if (m_pauseButton)
        {
            m_pauseButton.SetActive(true);
        }

        if (m_wasPaused && MatchThemUp.Instance != null)
        {
            MatchThemUp.Instance.UnpauseGameplay();
        }
    }

    public void NextStep()
    {
        
    }
}
