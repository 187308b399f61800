/*
 * Owns the persistent UI canvas. On first Awake it becomes the singleton, points the canvas at the
 * topmost UI camera, and creates every dialog prefab as an inactive child; in editor or debug
 * builds it also adds the debug panel. GetDialog later finds those children by component type,
 * while opened dialogs are tracked in OpenedDialogs, and Escape closes the last entry. After each
 * scene load the canvas camera is looked up again, because this object survives scene changes.
 * Keyboard shortcuts toggle the debug panel and reset saved data.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Utils;
using System.Linq;

[RequireComponent(typeof(Canvas))]
public class DialogManager : MonoBehaviour 
{
    [SerializeField]
    private GameObject m_debugPanelPrefab;

    [SerializeField]
    private AudioClip m_buttonClick;

    [SerializeField]
    private DialogBase[] m_dialogPrefabs;

    public static AudioClip ButtonClick
    {
        get
        {
            return Instance.m_buttonClick;
        }
    }

    private List<DialogBase> m_openedDialogs = new List<DialogBase>();
    public List<DialogBase> OpenedDialogs
    {
        get
        {
            return m_openedDialogs;
        }
    }

    private GameObject m_debugPanel;

    public static DialogManager Instance
    {
        get
        {
            return s_instance;
        }
    }

    protected void Awake()
    {
        if (s_instance)
        {
            Debug.LogError("Attempt to initialize singleton " + name + " second time.");
        }
        else
        {
            s_instance = this;
           
            Canvas canvas = GetComponent<Canvas>();

			canvas.worldCamera = FindCamera();
			canvas.sortingLayerName = "UI";

            for (int i = 0; i < m_dialogPrefabs.Length; i++)
            {
                // Each prefab is instantiated once, up front, and left inactive under this canvas.
                GameObject dialogInstance = Instantiate(m_dialogPrefabs[i].gameObject, transform.position, Quaternion.identity);
                RectTransform rectTransform = dialogInstance.GetComponent<RectTransform>();
                rectTransform.SetParent(transform, true);

                // SetParent with worldPositionStays true can change local scale to keep world
                // scale, so scale, size delta and position are reset to make the rect match its
                // parent anchors exactly.
                rectTransform.sizeDelta = Vector2.zero;
                rectTransform.localScale = Vector3.one;
                rectTransform.anchoredPosition = Vector3.zero;

                dialogInstance.SetActive(false);
            }

            if (ApplicationExtra.IsEditorOrDebug)
            {
                m_debugPanel = Instantiate(m_debugPanelPrefab, transform.position, Quaternion.identity);
                RectTransform rectTransform = m_debugPanel.GetComponent<RectTransform>();
                rectTransform.SetParent(transform, true);

                rectTransform.sizeDelta = Vector2.zero;
                rectTransform.localScale = Vector3.one;
                rectTransform.anchoredPosition = Vector3.zero;

                m_debugPanel.SetActive(false);
            }

            DontDestroyOnLoad(gameObject);
        }
    }

    public T GetDialog<T>() where T : DialogBase
    {
        // Scans children in order and returns the first with a T component, inactive ones
        // included; returns null when none matches.
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            T dialog = child.GetComponent<T>();
            if (dialog != null)
            {
                return dialog;
            }
        }

        return default(T);
    }

    public void CloseDialogs()
    {
        foreach (DialogBase dialog in OpenedDialogs)
        {
            dialog.Close();
        }
    }

    public void OnLevelWasLoaded(int level)
    {
        Canvas canvas = GetComponent<Canvas>();
        canvas.worldCamera = FindCamera();
    }

    private Camera FindCamera()
    {
        // Picks the highest-depth camera among those that render the UI layer: of two such cameras
        // at depth 0 and 1, depth 1 wins. Returns null if no camera draws that layer.
        int uiLayerMask = LayerMask.GetMask("UI");

        return Camera.allCameras.Where(x => (x.cullingMask & uiLayerMask) != 0).OrderByDescending(x => x.depth).FirstOrDefault();
    }

    public void ToggleDebugPanel()
    {
        if (m_debugPanel && ApplicationExtra.IsEditorOrDebug)
        {
            m_debugPanel.SetActive(!m_debugPanel.activeSelf);
        }
    }

	private void Update()
	{
		// Escape closes only the most recently added dialog, and is ignored while any tutorial is
		// active.
		if (Input.GetKeyUp(KeyCode.Escape) && OpenedDialogs.Count > 0 && !TutorialBase.IsAnyTutorialsEnable)
		{
            OpenedDialogs[OpenedDialogs.Count - 1].Close();
		}

        if (Input.GetKeyUp(KeyCode.P))
        {
            ToggleDebugPanel();
        }
        
        if (Input.GetKeyUp(KeyCode.R) && m_debugPanel && ApplicationExtra.IsEditorOrDebug)
        {
            m_debugPanel.GetComponent<DebugPanel>().ResetData();
        }
    }

    private static DialogManager s_instance;
}
