/// <summary>
/// Score table names; EnemyKills is the only table, value 0.
/// </summary>
public enum ScoreTables
{
	EnemyKills
}
