/*
 * Drives a sequence of inspector-configured tutorial steps on a full-screen UI image that can
 * block input. A step either invokes its custom UnityEvent or runs SimpleStep directly. SimpleStep
 * blocks input, opens the dialog, shows the arrow, lets clicks through only over the step's rects,
 * then waits for a click or event, closes and starts the next step. The step index persists in
 * PlayerPrefs under a per-class key. Once every step is done, the root object is destroyed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(TutorialRaycastFilter))]
[RequireComponent(typeof(Image))]
public class TutorialBase : MonoBehaviour, IPointerClickHandler
{
    public enum InputMode
    {
        NotAllowed,
        RectsAllowed,
        Allowed,
    }

    public enum StepStates
    {
        Start,
        Complete
    }

    /// <summary>
    /// The key uses the runtime subclass name, so each tutorial type keeps its own saved progress,
    /// such as "TutorialM3.TutorialStepIndex".
    /// </summary>
    protected string KeyStepIndex { get { return GetType().Name + ".TutorialStepIndex"; } }

    protected int StepsCount { get { return m_tutorialSteps.Length; } }
    protected TutorialStep CurrentStep { get { return m_tutorialSteps[m_stepIndex]; } }
    /// <summary>
    /// True once the index has passed the last step; CurrentStep must not be read then.
    /// </summary>
    public bool IsComplete { get { return m_stepIndex >= m_tutorialSteps.Length; } }
    public bool IsOnLastStep { get { return m_stepIndex == m_tutorialSteps.Length - 1; } }
    /// <summary>
    /// All tutorials share this flag, and whichever one is disabled clears it, so it reflects the
    /// latest enable or disable.
    /// </summary>
    public static bool IsAnyTutorialsEnable { get; set; }
    
    [SerializeField]
    protected RectTransform m_arrow;
    [SerializeField]
    protected TutorialStep[] m_tutorialSteps;

    protected Image m_image;
    protected TutorialRaycastFilter m_raycastFilter;
    protected bool m_isAnyClick;
    protected int m_stepIndex;
    protected Canvas m_canvas;

    protected virtual void Awake()
    {
        m_canvas = GetComponentInParent<Canvas>();
        m_canvas.worldCamera = Camera.main;
        m_canvas.sortingLayerName = "UI";

        m_raycastFilter = GetComponent<TutorialRaycastFilter>();
        m_image = GetComponent<Image>();

        // Progress resumes from the saved index, and a saved value at or beyond the step count
        // makes Start destroy the tutorial.
        m_stepIndex = PlayerPrefs.GetInt(KeyStepIndex, 0);
    }

    protected virtual void Start()
    {
        StartCurrentStep();
    }

    protected virtual void OnEnable()
    {
        IsAnyTutorialsEnable = true;
    }

    protected virtual void OnDisable()
    {
        IsAnyTutorialsEnable = false;
    }

    protected void StartCurrentStep()
    {
        if (m_stepIndex < m_tutorialSteps.Length)
        {
            var currentStep = m_tutorialSteps[m_stepIndex];
            if (currentStep.m_useSkipOnLocationProgress)
            {
                var progress = currentStep.m_skipOnLocationProgress;
                // A step is skipped when the location already has the required progress;
                // StartNextStep recurses here, so consecutive skippable steps all pass in one
                // call.
                if (GameProgress.Instance.GetLocationProgress(progress.EpisodeIndex, progress.LocationIndex) >= progress.LocationProgress)
                {
                    StartNextStep();
                    return;
                }
            }

            // Only inspector-added listeners are counted, and a step with such listeners does not
            // start SimpleStep here.
            if (currentStep.m_customStepLogic.GetPersistentEventCount() > 0)
            {
                currentStep.m_customStepLogic.Invoke();
            }
            else
            {
                StartCoroutine(SimpleStep(currentStep));
            }
        }
        else
        {
            // The root is destroyed, not just this object, so the whole tutorial canvas goes away.
            Destroy(transform.root.gameObject);
        }
    }

    protected void GoToNextStep()
    {
        Debug.Log("GoToNextStep " + m_stepIndex);

        // Advances the index but writes it to PlayerPrefs only for steps marked to save, so
        // unsaved steps replay after a restart.
        var currentStep = m_tutorialSteps[m_stepIndex];
        m_stepIndex++;

        if (currentStep.m_saveStepIndex)
        {
            PlayerPrefs.SetInt(KeyStepIndex, m_stepIndex);
        }
    }

    private void SendStepToAnalytics(TutorialStep step, StepStates stepState)
    {
        // A step is reported only when its dialog has a child named Text carrying a localization
        // component, whose TextID is sent.
        if (step.m_dialog)
        {
            Transform textTransform = step.m_dialog.Find("Text");
            if (textTransform)
            {
                TextUtils.TextLocalization textLocalization = textTransform.GetComponent<TextUtils.TextLocalization>();
                if (textLocalization)
                {
                    AnalyticsManager.Instance.GameAnalytics.TutorialDesignEvent(textLocalization.TextID, stepState);
                }
            }
        }
    }

    protected void StartNextStep()
    {
        GoToNextStep();
        StartCurrentStep();
    }

    /// <summary>
    /// The filter and the image's raycastTarget decide together: NotAllowed makes the image catch
    /// every ray, RectsAllowed lets rays through only over active rects, and Allowed stops the
    /// image taking raycasts.
    /// </summary>
    protected void SetInputMode(InputMode mode)
    {
        switch (mode)
        {
            case InputMode.NotAllowed:
                m_raycastFilter.SetLocationAlwaysValid(true);
                m_image.raycastTarget = true;
                break;
            case InputMode.RectsAllowed:
                m_raycastFilter.ResetLocationAlwaysValid();
                m_image.raycastTarget = true;
                break;
            case InputMode.Allowed:
                m_image.raycastTarget = false;
                m_raycastFilter.SetLocationAlwaysValid(false);
                break;
        }
    }

    protected void OpenDialog(RectTransform dialog)
    {
        dialog.gameObject.SetActive(true);
        dialog.localScale = Vector3.zero;
        // The dialog scales in from zero on estimated real time, so it still animates while
        // Time.timeScale is 0.
        LeanTween.scale(dialog.gameObject, Vector3.one, 0.5f).setUseEstimatedTime(true).setEase(LeanTweenType.easeOutBack).setUseEstimatedTime(true);
    }

    protected void CloseDialog(RectTransform dialog)
    {
        // The dialog is deactivated only after the 0.3 second shrink completes.
        LeanTween.scale(dialog.gameObject, Vector3.zero, 0.3f).setUseEstimatedTime(true).setOnComplete(_ => dialog.gameObject.SetActive(false));
    }

    protected void ShowArrow(RectTransform clickRect)
    {
		// The arrow is re-parented to the click rect's first child; without children the arrow
		// stays as it was, though the click rect is still activated.
		Transform arrowAnchor = (clickRect.childCount > 0) ? clickRect.GetChild(0) : null;
        if (arrowAnchor != null)
        {
            m_arrow.gameObject.SetActive(true);
			m_arrow.SetParent(arrowAnchor);
            m_arrow.localPosition = Vector3.zero;
            m_arrow.localScale = Vector3.one;
            m_arrow.localRotation = Quaternion.identity;
        }
        clickRect.gameObject.SetActive(true);
    }

    protected void HideArrow(RectTransform clickRect)
    {
        m_arrow.gameObject.SetActive(false);
        clickRect.gameObject.SetActive(false);
    }

    protected IEnumerator WaitForEvent(SimpleEvents eventToWait)
    {
        bool isDone = false;
        // Polls each frame until the event sets the captured flag, then disconnects the handler.
        Action onEvent = () => isDone = true;

        EventManager.Connect(eventToWait, onEvent);

        while (!isDone)
        {
            yield return null;
        }

        EventManager.Disconnect(eventToWait, onEvent);
    }

    protected IEnumerator WaitForSeconds(float seconds)
    {
        // Counts real time rather than scaled time, so waits still end while Time.timeScale is 0.
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - start < seconds)
        {
            yield return null;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks arrive here only where the raycast filter lets the overlay image take the hit.
        m_isAnyClick = true;
    }

    protected IEnumerator WaitForAnyClick()
    {
        // The flag is reset first so an earlier click does not end this wait at once.
        m_isAnyClick = false;
        while (!m_isAnyClick)
        {
            yield return null;
        }
    }

    protected void TutorialComplete()
    {
        Destroy(transform.root.gameObject);
    }

    protected void DisableTutorial()
    {
        gameObject.SetActive(false);
    }

    protected IEnumerator SimpleStep(TutorialStep step)
    {
        // Each 0.3 second wait gives the open and close animations time to play while input is
        // blocked.
        float delay = 0.3f;

        SetInputMode(InputMode.NotAllowed);
        yield return StartCoroutine(WaitForSeconds(delay));
        
        OpenDialog(step.m_dialog);
        yield return StartCoroutine(WaitForSeconds(delay));
          
        ShowArrow(step.m_clickRect);
        
        SetInputMode(InputMode.RectsAllowed);

        SendStepToAnalytics(step, StepStates.Start);
        //Wait click
        yield return StartCoroutine(step.m_waitForEvent ? WaitForEvent(step.m_event) : WaitForAnyClick());

        SendStepToAnalytics(step, StepStates.Complete);

        // Advancing before the close means StartCurrentStep below starts the following step.
        GoToNextStep();

        SetInputMode(InputMode.NotAllowed);
        HideArrow(step.m_clickRect);
        CloseDialog(step.m_dialog);

        yield return StartCoroutine(WaitForSeconds(delay));

        SetInputMode(InputMode.Allowed);

        // Starts the next step or, past the last one, destroys the tutorial root.
        StartCurrentStep();
    }
}
