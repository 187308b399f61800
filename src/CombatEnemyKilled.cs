/*
 * Event payload sent through EventManager when an enemy of a combat level is killed.
 */
public class CombatEnemyKilled
{
    public CombatEnemy Enemy { get; private set; }

    public CombatEnemyKilled(CombatEnemy enemy)
    {
        Enemy = enemy;
    }
}
