using System;
using Assets.Scripts.Utils;
using UnityEngine;

public abstract class TutorialM3Element : TutorialBase
{
    [Serializable]
    public class TutorialM3ElementData
    {
        [SerializeField]
        private MatchThemUpCommon.MatchPrefabs m_prefabId;
        [SerializeField]
        private GameObject m_prefab;
        [SerializeField]
        private TutorialM3Element m_tutorialM3Element;

        /// <summary>
        /// ID of Prefab.
        /// </summary>
        public MatchThemUpCommon.MatchPrefabs PrefabId
        {
            get { return m_prefabId; }
        }

        /// <summary>
        /// Prefab of The Element.
        /// </summary>
        public GameObject Prefab
        {
            get { return m_prefab; }
        }

        /// <summary>
        /// Object of tutorial data to show.
        /// </summary>
        public TutorialM3Element TutorialM3Element
        {
            get { return m_tutorialM3Element; }
        }
    }

    /// <summary>
    /// Name of The Element
    /// </summary>
    protected abstract string ElementName
    { get; }

    /// <summary>
    /// Flag that Element is Passed.
    /// </summary>
    public bool IsPassed
    {
        get
        {
            return PlayerPrefsHelper.GetBool(GetPassedPrefsKey(), false);
        }

        set
        {
            PlayerPrefsHelper.SetBool(GetPassedPrefsKey(), value);
        }
    }

    /// <summary>
    /// Invoke The Destroy Event.
    /// </summary>
    private void OnDestroy()
    {
        m_onDestroy.Invoke();
    }

    /// <summary>
    /// Event On Tutorial Item Destroy.
    /// </summary>
    public Action m_onDestroy = () => { };

    /// <summary>
    /// Get Key Of Is Passed Flag.
    /// </summary>
    /// <returns></returns>
    private string GetPassedPrefsKey()
    {
        return string.Format("TutorialM3{0}ElementPassed", ElementName);
    }
}
