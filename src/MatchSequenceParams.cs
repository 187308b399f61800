/*
 * Hands out prefab ids from an inspector list in a fixed cycle. Each GetNextObject returns the
 * current entry and moves to the next, wrapping to the first after the last, and ResetSequence
 * restarts at the first. An empty or missing list logs an error and yields null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MatchSequenceParams : MonoBehaviour
{
    [Serializable]
    private class ObjectData
    {
        [SerializeField]
        private MatchThemUpCommon.MatchPrefabs m_matchPrefabId;

        public MatchThemUpCommon.MatchPrefabs MatchPrefabId
        {
            get { return m_matchPrefabId; }
        }
    };

    [SerializeField]
    private List<ObjectData> m_objects;

    private int m_currentIndex;

    public void ResetSequence()
    {
        m_currentIndex = 0;
    }

    public MatchThemUpCommon.MatchPrefabs? GetNextObject()
    {
        if (m_objects == null || m_objects.Count == 0)
        {
            Debug.LogError("There is an empty array of objects!");
            return null;
        }

        Debug.Log("m_currentIndex " + m_currentIndex);

        var matchPrefabId = m_objects[m_currentIndex].MatchPrefabId;
        
        ++m_currentIndex;

        // E.g. with three entries, calls return entries 0, 1, 2, 0 and so on.
        if (m_currentIndex >= m_objects.Count)
        {
            m_currentIndex = 0;
        }

        return matchPrefabId;
    }
}
