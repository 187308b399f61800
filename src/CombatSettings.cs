/*
 * The data of one combat level (on each combat level object of a MapLocation): its base price, the
 * enemies of each column in front of the player, the extra enemies spread over those columns, the
 * background type and an optional action run on a win.
 */
using System;
using UnityEngine;

public class CombatSettings : MonoBehaviour
{
    [Serializable]
    public class EnemiesCount
    {
        public CombatEnemy m_enemiesPrefab;
        public int count;
    }

    [Serializable]
    public class EnemiesColumn
    {
        public EnemiesCount[] m_enemiesCounts = new EnemiesCount[0];
    }

    [Serializable]
    public class ExtraEnemies
    {
        public CombatManager.EnemyId m_enemyId;
        public int count;
    }

    public int m_basePrice;
    public EnemiesColumn[] m_enemyColumns = new EnemiesColumn[0];
    public ExtraEnemies[] m_extraEnemies = new ExtraEnemies[0];
    [SerializeField] private BackGeneratorsHolder.GeneratorsTypes m_backGeneratorType;

    public BackGeneratorsHolder.GeneratorsTypes BackGeneratorType { get { return m_backGeneratorType; } }

    public Action OnWinAction { get; set; }
}
