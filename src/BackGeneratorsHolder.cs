/*
 * A layer of the combat field's background: SpawnBackGenerator puts the background (generator)
 * prefab of the level's type under this object.
 */
using System;
using UnityEngine;

public class BackGeneratorsHolder : MonoBehaviour
{
    public enum GeneratorsTypes
    {
        City
    }

    [Serializable]
    public class Generator
    {
        public GeneratorsTypes m_type;
        public GameObject m_prefab;
    }

    [SerializeField] private Generator[] m_generators = new Generator[0];

    public void SpawnBackGenerator(GeneratorsTypes type)
    {
        foreach (var generator in m_generators)
        {
            if (generator.m_type == type && generator.m_prefab)
            {
                Instantiate(generator.m_prefab).transform.SetParent(transform, false);
            }
        }
    }
}
