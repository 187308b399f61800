using System;
using System.Collections;
using UnityEngine;

public class TutorialM3FinalElement : TutorialBase
{
    /// <summary>
    /// Event On Tutorial Destroy.
    /// </summary>
    public Action m_onDestroy = () => { };

    /// <summary>
    /// Check whether The Final Element Tutorial is Passed.
    /// </summary>
    /// <returns></returns>
    public static bool IsPassed()
    {
        return PlayerPrefs.GetInt("TutorialM3FinalElementPassed", 0) != 0;
    }

    /// <summary>
    /// Set that The Final Element Tutorial is Passed.
    /// </summary>
    public static void SetPassed()
    {
        PlayerPrefs.SetInt("TutorialM3FinalElementPassed", 1);
    }

    /// <summary>
    /// Invoke The Destroy Event.
    /// </summary>
    private void OnDestroy()
    {
        m_onDestroy.Invoke();
    }

    /// <summary>
    /// Set Possition of ClickRect.
    /// </summary>
    /// <param name="pos"></param>
    public void SetClickRectPosition(Vector3 pos)
    {
        StartCoroutine(SetClickRectPositionCoroutine(pos));
    }

    private IEnumerator SetClickRectPositionCoroutine(Vector3 pos)
    {
        yield return new WaitForEndOfFrame();

        m_tutorialSteps[0].m_clickRect.anchoredPosition = Camera.main.WorldToAnchoredPosition(pos, m_canvas);
    }
}
