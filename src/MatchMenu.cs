/*
 * Match-screen menu. Start collects the M3ResTextUpdater components under the resources panel, and
 * GetResTextUpdater returns the first one showing a given branch, or null. The button handlers
 * play a click and show the conversion help, or toggle the debug panel.
 */
using System.Collections.Generic;
using Assets.Scripts.Utils;
using UnityEngine;

public class MatchMenu : MonoBehaviour
{
    [SerializeField]
    private GameObject m_resourcesPanel;

	void Start ()
    {
        m_resTextUpdaters = new List<M3ResTextUpdater>();
        foreach(var resUpdater in m_resourcesPanel.GetComponentsInChildren<M3ResTextUpdater>())
        {
            m_resTextUpdaters.Add(resUpdater);
        }
	}

    public void ShowHelp ()
    {
        AudioManager.PlaySfx(DialogManager.ButtonClick);
        MatchThemUp.Instance.ShowConvertHelp();
    }

    public void ToggleDebugPanel()
    {
        DialogManager.Instance.ToggleDebugPanel();
    }

    private List<M3ResTextUpdater> m_resTextUpdaters;
    public M3ResTextUpdater GetResTextUpdater(MatchItemParams.MatchBranches matchBranch)
    {
        // An updater sets its branch only in its own Start, so until then it reports the enum
        // default, Base.
        return m_resTextUpdaters.Find(t => t.Branch == matchBranch);
    }

}
