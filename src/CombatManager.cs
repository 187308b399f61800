/*
 * Runs a turn-based combat on a grid whose field scrolls so that the player's column stays at a
 * fixed anchor, with enemies placed in columns to the player's right. Awake registers the
 * singleton and subscribes the player-command handlers to events. Start positions the field,
 * measures how many columns are visible and spawns enemies either from combat settings or at
 * random. Every command except ending the turn is accepted only in the PlayerTurn state, and moves
 * pass through MoveAnimation until their tween ends. LateUpdate hands the turn to a coroutine that
 * activates enemies column by column, and also detects death or victory. On death or victory it
 * enters CombatOver and opens dialogs that either end the map location or restart the combat.
 */
using System;
using System.Linq;
using System.Collections;
using System.Globalization;
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Advertising;
using GameAnalyticsSDK;

public class CombatManager : MonoBehaviour
{
	/// <summary>
	/// Values index m_killedEnemiesCount and, by the same integer,
	/// GameData.Instance.m_enemyPrefabs, while Count sizes the kill array.
	/// </summary>
	public enum EnemyId : int
	{
		Zombie = 0,
		Doctor,
		Marauder,
		Soldier,

		Count
	}

	/// <summary>
	/// Full rebuilds the field offset, the kill counts and the enemies; PlayerHealthOnly, chosen
	/// from the death dialog, only resets the player and the state, so enemies keep their places.
	/// </summary>
	public enum RestartModes
	{
		Full,
		PlayerHealthOnly
	}

	/// <summary>
	/// MoveAnimation blocks player commands while a scroll tween runs, and once CombatOver is set
	/// LateUpdate skips the death and victory checks.
	/// </summary>
	enum State
	{
		PlayerTurn,
		MoveAnimation,
		EnemyTurn,
		CombatOver
	}

	[SerializeField]
	Vector2 m_fieldSize;
	[SerializeField]
	int m_columns;
	[SerializeField]
	int m_rows;
	[SerializeField]
	GameObject m_field;
	[SerializeField]
	Transform m_fieldInitPosition;
	[SerializeField]
	GameObject m_fieldFarLayer;
	[SerializeField]
	GameObject m_enemies;
	[SerializeField]
	CombatPlayer m_player;
	[SerializeField]
	MessageDialog m_dialogEnd;
	[SerializeField]
	CombatAttackPanel m_enemyAttackPanel;
	[SerializeField]
	AudioSource m_audioSource;
	[SerializeField]
	AudioClip m_startZombieScream;
	[SerializeField]
	BackGeneratorsHolder[] m_backGenerators;

	[SerializeField]
	LeanTweenType m_moveTweenType = LeanTweenType.easeOutCubic;
	[SerializeField]
	float m_moveTime = .8f;
	/// <summary>
	/// Used only by the random fallback in GenerateEnemies, when no CombatSettings exist.
	/// </summary>
	[SerializeField]
	int m_enemiesCount = 3;
	[SerializeField]
	float m_enemyTurnDelay = 1f;

	/// <summary>
	/// Replaced in Start by the music source's actual volume; PlayMusic fades back to this value
	/// after a restart.
	/// </summary>
	float m_initilMusicVol = 0.5f;
	static CombatManager s_instance;

	public Vector2 CellSize { get { return new Vector2(m_fieldSize.x / m_columns, m_fieldSize.y / m_rows); } }
	public CombatPlayer Player { get { return m_player; } }
	/// <summary>
	/// Builds a new array on every read, so callers that loop should keep the result.
	/// </summary>
	public CombatEnemy[] Enemies { get { return m_enemies.transform.GetComponentsInChildren<CombatEnemy>(); } }
	public static CombatManager Instance { get { return s_instance; } }

	CombatSettings m_combatSettings;
	State m_curState;

	Vector3 m_fieldInitLocalPos;
	int m_visibleColumnsCount;
	/// <summary>
	/// Indexed by EnemyId and filled through HandleEnemyKilled; a full restart resets it and the
	/// victory dialog reads it.
	/// </summary>
	int[] m_killedEnemiesCount;

	/// <summary>
	/// When set, GenerateEnemy keeps enemies off rows 0 and 1.
	/// </summary>
	bool m_isIntroTutorial;

	void Awake()
	{
		// A second instance logs an error and leaves the first as Instance, yet it still
		// subscribes its own handlers below.
		if (s_instance)
		{
			Debug.LogError("Attempt to initialize singleton " + name + " second time.");
		}
		else
			s_instance = this;

		m_killedEnemiesCount = new int[(int)EnemyId.Count];

		// Each Connect here must have a matching Disconnect in OnDestroy, or events would reach a
		// destroyed manager.
		EventManager.Connect(SimpleEvents.CombatPlayerMoveRight, PlayerMoveRight);
		EventManager.Connect(SimpleEvents.CombatPlayerMoveLeft, PlayerMoveLeft);
		EventManager.Connect(SimpleEvents.CombatNextWeapon, ChooseNextPlayerWeapon);
		EventManager.Connect(SimpleEvents.CombatPrevWeapon, ChoosePrevPlayerWeapon);
		EventManager.Connect(SimpleEvents.CombatEndPlayerTurn, EndPlayerTurn);
	}

	void Start()
	{
		m_field.transform.position = m_fieldInitPosition.position;
		// Saved after snapping to the anchor; RestartCombat rebuilds the player offset from this
		// base.
		m_fieldInitLocalPos = m_field.transform.localPosition;
		// Counts whole cells from the field's left edge to the camera's right edge, e.g. camera x
		// 0, size 5, aspect 1.6 gives edge 8; with field x -4 and cell width 2, (8 + 4) / 2 = 6
		// columns. It bounds both the enemy turn and the retreat pull-in.
		m_visibleColumnsCount = (int)((Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect - m_fieldInitLocalPos.x) / CellSize.x);

		var musicGO = GameObject.FindGameObjectWithTag("Music");

		if (musicGO)
			m_initilMusicVol = musicGO.GetComponent<AudioSource>().volume;

		var tut = FindObjectOfType<TutorialCombat>();
		// The tutorial counts only while it is still incomplete.
		m_isIntroTutorial = tut != null && !tut.IsComplete;

		Debug.Log("Detected intro tutorial: " + m_isIntroTutorial);

		// Shifts the field left by the player's column count so the player's column lines up with
		// the anchor.
		m_field.transform.localPosition -= Vector3.right * (CellSize.x * m_player.Column);

		// GenerateEnemies also assigns m_combatSettings, so the background type read below depends
		// on it running first.
		GenerateEnemies();

		if (Enemies.Any(e => e.EnemyId == EnemyId.Zombie))
			m_audioSource.PlayOneShot(m_startZombieScream);

		// Falls back to the city background when no settings were found.
		var backGenType = m_combatSettings ? m_combatSettings.BackGeneratorType : BackGeneratorsHolder.GeneratorsTypes.City;

		foreach(var backGen in m_backGenerators)
			backGen.SpawnBackGenerator(backGenType);

		if (AdvertisingManager.Instance.NeedPrepareInterstitial())
		{
			AdvertisingManager.Instance.PrepareInterstitial();
		}
	}

	void OnDestroy()
	{
		EventManager.Disconnect(SimpleEvents.CombatPlayerMoveRight, PlayerMoveRight);
		EventManager.Disconnect(SimpleEvents.CombatPlayerMoveLeft, PlayerMoveLeft);
		EventManager.Disconnect(SimpleEvents.CombatNextWeapon, ChooseNextPlayerWeapon);
		EventManager.Disconnect(SimpleEvents.CombatPrevWeapon, ChoosePrevPlayerWeapon);
		EventManager.Disconnect(SimpleEvents.CombatEndPlayerTurn, EndPlayerTurn);

		s_instance = null;
	}

	/// <summary>
	/// The delayed action runs from a coroutine on this component, so it is dropped if this object
	/// is destroyed or deactivated first.
	/// </summary>
	void DelayCall(System.Action action, float delay)
	{
		StartCoroutine(DoDelayCall(action, delay));
	}

	IEnumerator DoDelayCall(System.Action action, float delay)
	{
		yield return new WaitForSeconds(delay);
		action();
	}

	/// <summary>
	/// Called from dialog callbacks after a win or loss; it restarts the music, re-enables pause
	/// and returns control to the player.
	/// </summary>
	void RestartCombat(RestartModes restartMode)
	{
		PlayMusic();
		SetPauseButtonEnabled(true);

		m_curState = State.PlayerTurn;
		m_player.RestartCombat(restartMode);

		if (restartMode == RestartModes.Full)
		{
			m_field.transform.localPosition = m_fieldInitLocalPos - Vector3.right * (CellSize.x * m_player.Column);
			m_killedEnemiesCount = new int[(int)EnemyId.Count];
			GenerateEnemies();
		}
	}

	void GenerateEnemies()
	{
		// Deletes backwards with DestroyImmediate so the child count drops at once and the new
		// enemies are not mixed with old ones still awaiting destruction.
		int i = m_enemies.transform.childCount;
		while(--i >= 0)
			DestroyImmediate(m_enemies.transform.GetChild(i).gameObject);

		var goSettings = GameObject.FindGameObjectWithTag("CombatSettings");
		var objSettings = goSettings == null ? null : goSettings.GetComponent<CombatSettings>();
		// Settings from GameManager take priority; a scene object tagged CombatSettings serves
		// when GameManager has none.
		if (GameManager.Instance.CombatSettings || objSettings)
		{
			m_combatSettings = GameManager.Instance.CombatSettings ?? objSettings;

			// A column index here is relative: GenerateEnemy adds the player's column plus one.
			// Row entries only list prefabs and counts, because GenerateEnemy picks each row at
			// random.
			for(int col = 0; col < m_combatSettings.m_enemyColumns.Length; col++)
			{
				var enemiesCol = m_combatSettings.m_enemyColumns[col];
				for(int row = 0; row < enemiesCol.m_enemiesCounts.Length; row++)
				{
					var enemiesCount = enemiesCol.m_enemiesCounts[row];
					if (enemiesCount.m_enemiesPrefab && enemiesCount.count > 0)
					{
						for(int number = 0; number < enemiesCount.count; number++)
							GenerateEnemy(enemiesCount.m_enemiesPrefab.gameObject, col, "Enemy" + number);
					}
				}
			}

			// Extras are placed after the configured enemies, in proportion to the configured
			// counts.
			GenerateExtraEnemies(m_combatSettings);
		}
		else
		{
			for(int number = 0; number < m_enemiesCount; number++)
			{
				// Random.Range with ints excludes its maximum, so e.g. player column 1 and 6
				// columns give columns 2 to 5.
				var col = UnityEngine.Random.Range(m_player.Column + 1, m_columns);
				var row = UnityEngine.Random.Range(0, m_rows);

				// The forward term gives each row its own depth, 0.25 per row.
				var pos = m_field.transform.position
							+ Vector3.right * (CellSize.x * col)
							+ Vector3.up * (CellSize.y * row)
							+ Vector3.forward * (row * 0.25f);
				var enemy = Instantiate(GameData.Instance.m_enemyPrefabs[UnityEngine.Random.Range(0, GameData.Instance.m_enemyPrefabs.Length)], pos, Quaternion.identity).GetComponent<CombatEnemy>();
				enemy.name = "Enemy" + number;
				enemy.transform.parent = m_enemies.transform;
				enemy.Init(col, row);
			}
		}
	}

	void GenerateEnemy(GameObject enemyPrefab, int col, string name)
	{
		// Int Random.Range excludes m_rows, so rows run from minRow to m_rows minus 1.
		int minRow = m_isIntroTutorial ? 2 : 0;
		var row = UnityEngine.Random.Range(minRow, m_rows);
		// E.g. player column 2 and relative column 0 give absolute column 3.
		var i_col = m_player.Column + 1 + col;

		var pos = m_field.transform.position
					+ Vector3.right * (CellSize.x * i_col)
					+ Vector3.up * (CellSize.y * row)
					+ Vector3.forward * (row * 0.25f);
		var enemy = Instantiate(enemyPrefab, pos, Quaternion.identity).GetComponent<CombatEnemy>();
		enemy.name = name;
		enemy.transform.parent = m_enemies.transform;
		enemy.Init(i_col, row);
	}

	void GenerateExtraEnemies(CombatSettings settings)
	{
		int totalCount = 0;
		// Tallies configured enemies per column, per column and prefab, per prefab, and in total,
		// with prefab indices found by position in m_enemyPrefabs.
		int[] colCounts = new int[settings.m_enemyColumns.Length];
		int[,] enemyColCounts = new int[settings.m_enemyColumns.Length, GameData.Instance.m_enemyPrefabs.Length];
		int[] enemyCounts = new int[GameData.Instance.m_enemyPrefabs.Length];
		for(int col = 0; col < settings.m_enemyColumns.Length; col++)
		{
			var enemiesCol = settings.m_enemyColumns[col];
			for(int row = 0; row < enemiesCol.m_enemiesCounts.Length; row++)
			{
				var enemiesCount = enemiesCol.m_enemiesCounts[row];
				if (enemiesCount.m_enemiesPrefab && enemiesCount.count > 0)
				{
					var enemyId = System.Array.IndexOf(GameData.Instance.m_enemyPrefabs, enemiesCount.m_enemiesPrefab.gameObject);
					colCounts[col] += enemiesCount.count;
					enemyColCounts[col, enemyId] += enemiesCount.count;
					enemyCounts[enemyId] += enemiesCount.count;
					totalCount += enemiesCount.count;
				}
			}
		}

		// An extra type already configured is spread by its own per-column share; otherwise it is
		// spread by each column's share of all enemies. Each used column gets at least one, and
		// truncation leftovers go to the last used column. E.g. the type at 3 in column 0 and 1 in
		// column 1 with 5 extras: column 0 gets (int)(0.75·5)=3, column 1 gets (int)(0.25·5)=1,
		// and the remaining 1 also goes to column 1.
		for(int i = 0; i < settings.m_extraEnemies.Length; i++)
		{
			var enemiesCount = settings.m_extraEnemies[i];
			var curCount = enemiesCount.count;
			var lastUsedCol = -1;

			// Casts the enum straight to a prefab index, so EnemyId order must match
			// m_enemyPrefabs.
			if (enemyCounts[(int)enemiesCount.m_enemyId] > 0)
			{
				for(int col = 0; col < settings.m_enemyColumns.Length && curCount > 0; col++)
				{
					if (enemyColCounts[col, (int)enemiesCount.m_enemyId] > 0)
					{
						var per = (float)enemyColCounts[col, (int)enemiesCount.m_enemyId] / enemyCounts[(int)enemiesCount.m_enemyId];
						var count = (int)(per * enemiesCount.count);
						count = count == 0 ? 1 : count;
						for(int f = 0; f < count; f++)
							GenerateEnemy(GameData.Instance.m_enemyPrefabs[(int)enemiesCount.m_enemyId], col, "ExtraEnemy");
						curCount -= count;
						lastUsedCol = col;
					}
				}
			}
			else
			{
				for(int col = 0; col < settings.m_enemyColumns.Length && curCount > 0; col++)
				{
					if (colCounts[col] > 0)
					{
						var per = (float)colCounts[col] / totalCount;
						var count = (int)(per * enemiesCount.count);
						count = count == 0 ? 1 : count;
						for(int f = 0; f < count; f++)
							GenerateEnemy(GameData.Instance.m_enemyPrefabs[(int)enemiesCount.m_enemyId], col, "ExtraEnemy");
						curCount -= count;
						lastUsedCol = col;
					}
				}
			}

			// A count already at or below zero adds nothing here.
			while(curCount-- > 0)
				GenerateEnemy(GameData.Instance.m_enemyPrefabs[(int)enemiesCount.m_enemyId], lastUsedCol, "ExtraEnemy");
		}
	}

	/// <summary>
	/// Shared static buffer reused across calls to avoid allocating a list each time.
	/// </summary>
	static List<int> s_inCellIds = new List<int>(32);
	/// <summary>
	/// Returns the smallest non-negative id not yet taken by an enemy in that cell, ignoring
	/// negative ids: taken {0,1,3} gives 2, {0,1,2} gives 3, none gives 0.
	/// </summary>
	public int GetInCellId(int col, int row)
	{
		int id = 0;
		int childCount = m_enemies.transform.childCount;

		s_inCellIds.Clear();
		// find ids
		for(int i = 0; i < childCount; i++)
		{
			var enemy = m_enemies.transform.GetChild(i).GetComponent<CombatEnemy>();
			if (enemy.Column == col && enemy.Row == row && enemy.InCellId >= 0)
				s_inCellIds.Add(enemy.InCellId);
		}

		s_inCellIds.Sort();

		if (s_inCellIds.Count > 0)
		{
			// last element (bigest id)
			var l = s_inCellIds[s_inCellIds.Count-1];
			for(int i = 0; i <= l; i++)
			{
				// find minimal non-contain id
				if (i != s_inCellIds[i])
					return i;
			}

			// all ith continuity ids, return +1
			id = l + 1;
		}

		return id;
	}

	/// <summary>
	/// Counts every enemy in the cell, including those whose InCellId is negative.
	/// </summary>
	public int CountEnemiesInCell(int col, int row)
	{
		int count = 0;

		int i = m_enemies.transform.childCount;
		while(--i >= 0)
		{
			var enemy = m_enemies.transform.GetChild(i).GetComponent<CombatEnemy>();
			if (enemy.Column == col && enemy.Row == row)
				count++;
		}

		return count;
	}

	/// <summary>
	/// Stops at the first false, and returns true when there are no enemies.
	/// </summary>
	bool IsAllEnemies(Predicate<CombatEnemy> predicate)
	{
		bool result = true;
		int i = m_enemies.transform.childCount;
		while(--i >= 0 && result != false)
		{
			var enemy = m_enemies.transform.GetChild(i).GetComponent<CombatEnemy>();
			result &= predicate(enemy);
		}

		return result;
	}

	/// <summary>
	/// Folds over enemies from the last child to the first, skipping children without a
	/// CombatEnemy; e.g. (n, e) =&gt; n + 1 with 0 counts them.
	/// </summary>
	public T AggregateEnemies<T>(Func<T, CombatEnemy, T> agFunc, T initValue=default(T))
	{
		T res = initValue;

		int k = m_enemies.transform.childCount;
		while(--k >= 0)
		{
			var enemy = m_enemies.transform.GetChild(k).GetComponent<CombatEnemy>();
			if (enemy)
			{
				res = agFunc(res, enemy);
			}
		}

		return res;
	}
	// == Player commands ==
	void PlayerMoveRight()
	{
		// Input in other states is ignored without the click sound.
		if (m_curState != State.PlayerTurn)
			return;

		AudioManager.PlaySfx(DialogManager.ButtonClick);

		// An occupied next column blocks the move without spending points or showing a message.
		if (!IsFreeColumn(m_player.Column + 1))
			return;

		if (SpendActionPoints(GameData.Instance.CombatMoveRightPrice))
		{
			m_player.MoveRight();
			var state = m_curState;
			m_curState = State.MoveAnimation;
			// The field slides one cell left and the far layer half a cell for parallax; only the
			// near tween restores the saved state on completion.
			AnimateMove(m_field, m_field.transform.localPosition - Vector3.right * CellSize.x).setOnComplete(() => m_curState = state);
			AnimateMove(m_fieldFarLayer, m_fieldFarLayer.transform.localPosition - Vector3.right * CellSize.x * 0.5f);
		}
		else
			HudMessenger.Instance.AddMessage(Singleton<TextUtils.LocalizationManager, SingletoPolicyCreate>.Instance.GetString("ID_COMBAT_NO_AP").stringValue);
	}

	void PlayerMoveLeft()
	{
		if (m_curState != State.PlayerTurn)
			return;

		AudioManager.PlaySfx(DialogManager.ButtonClick);

		// Points are spent before the retreat roll, so a failed retreat still costs them.
		if (SpendActionPoints(GameData.Instance.CombatMoveLeftPrice))
		{
			EventManager.SendSimpleEvent(SimpleEvents.Tutorial1);
			var retreatProb = m_player.CalculateRetreatProbability();
			var rand = UnityEngine.Random.value;
			Debug.Log("Retreat prob: " + retreatProb + "; Test value: " + rand + " Retreat: " + (rand < retreatProb ? "Yes" : "No"));
			// Random.value lies in [0,1], so a probability of 0 or less never succeeds.
			if (rand < retreatProb)
			{
				m_player.MoveLeft();
				var state = m_curState;
				m_curState = State.MoveAnimation;
				AnimateMove(m_field, m_field.transform.localPosition + Vector3.right * CellSize.x).setOnComplete(() => m_curState = state);
				AnimateMove(m_fieldFarLayer, m_fieldFarLayer.transform.localPosition + Vector3.right * CellSize.x * 0.5f);

				// Compares against the player's column after MoveLeft; enemies beyond the visible
				// range are pulled one column closer, e.g. range 6 and distance 7 become distance
				// 6.
				foreach(Transform t in m_enemies.transform)
				{
					var e = t.GetComponent<CombatEnemy>();
					if (e.Column - m_player.Column > m_visibleColumnsCount)
					{
						e.Column--;
						AnimateMove(e.gameObject, e.GetTargetPosition());
					}
				}
			}
			else
				HudMessenger.Instance.AddMessage(Singleton<TextUtils.LocalizationManager, SingletoPolicyCreate>.Instance.GetString("ID_COMBAT_FAILED_RETREAT").stringValue);
		}
		else
			HudMessenger.Instance.AddMessage(Singleton<TextUtils.LocalizationManager, SingletoPolicyCreate>.Instance.GetString("ID_COMBAT_NO_AP").stringValue);
	}

	LTDescr AnimateMove(GameObject target, Vector3 targetPos)
	{
		return LeanTween.moveLocal(target, targetPos, m_moveTime).setEase(m_moveTweenType);
	}

	/// <summary>
	/// Does not check the state itself; LateUpdate starts the enemy turn once the player's IsTurn
	/// turns false.
	/// </summary>
	void EndPlayerTurn()
	{
		AudioManager.PlaySfx(DialogManager.ButtonClick);
		EventManager.SendSimpleEvent(SimpleEvents.Tutorial1);
		m_player.EndTurn();
	}

	/// <summary>
	/// First tap on an enemy opens the panel with odds; a tap while the panel shows that enemy, or
	/// skipAttackPanel, attacks directly.
	/// </summary>
	public void PlayerAttack(CombatEnemy combatEnemy, bool skipAttackPanel)
	{
		if (m_curState != State.PlayerTurn)
			return;

		if (m_player.IsOutOfWeaponRange(combatEnemy))
		{
			HudMessenger.Instance.AddMessage(Singleton<TextUtils.LocalizationManager, SingletoPolicyCreate>.Instance.GetString("ID_COMBAT_OUT_RANGE").stringValue);
		}
		else
		{
			EventManager.SendSimpleEvent(SimpleEvents.Tutorial1);
			if (skipAttackPanel || m_enemyAttackPanel.IsShownForEnemy(combatEnemy))
			{
				m_player.Attack(combatEnemy);
				m_enemyAttackPanel.Hide();
			}
			else
			{
				// Truncated and capped at 99, e.g. 0.987 shows 98 and 1.2 shows 99.
				int hitProb = Mathf.Min(99, (int)(m_player.CalculateHitProbabilityWithoutRandomFactors(combatEnemy) * 100));
				int criticalHitProb = Mathf.Min(99, (int)(m_player.CalculateCritHitProbabilityWithoutRandomFactors(combatEnemy) * 100));
				m_enemyAttackPanel.SetText(hitProb.ToString() + "%", criticalHitProb.ToString() + "%");
				m_enemyAttackPanel.Show(combatEnemy, () =>
				{
					m_player.Attack(combatEnemy);
					EventManager.SendSimpleEvent(SimpleEvents.Tutorial1);
				});
			}
		}
	}

	void ChooseNextPlayerWeapon()
	{
		// The tutorial event is sent even when the state check below rejects the command.
		EventManager.SendSimpleEvent(SimpleEvents.Tutorial1);
		if (m_curState != State.PlayerTurn)
			return;

		m_player.SwitchToNextWeapon(false);
	}

	void ChoosePrevPlayerWeapon()
	{
		EventManager.SendSimpleEvent(SimpleEvents.Tutorial1);
		if (m_curState != State.PlayerTurn)
			return;

		// Passing true selects the previous weapon.
		m_player.SwitchToNextWeapon(true);
	}
	// -- End of commands --

	public bool SpendActionPoints(int actionPoints)
	{
		bool success = false;

		// check is there have required action points
		if (m_player.ActionPoints >= actionPoints)
		{
			m_player.SpendActionPoints(actionPoints);
			success = true;
		}

		return success;
	}

	/// <summary>
	/// Uses a snapshot of the enemies and visits columns from the nearest to the last visible one,
	/// so farther enemies never act. Each living enemy waits m_enemyTurnDelay plus a growing bonus:
	/// with delay 1 the waits are 1.01, 1.02, 1.03.
	/// </summary>
	IEnumerator UpdateEnemyTurn()
	{
		CombatEnemy[] enemies = m_enemies.transform.GetComponentsInChildren<CombatEnemy>();
		float delay = 0f;
		for(int i = 1; i <= m_visibleColumnsCount; i++)
		{
			int col = m_player.Column + i;
			for(int j = 0; j < enemies.Length; j++)
			{
				CombatEnemy cur = enemies[j];
				if (cur.Health > 0f && cur.Column == col && m_curState != State.CombatOver)
				{
					cur.StartTurn();
					delay += 0.01f;
					yield return new WaitForSeconds(m_enemyTurnDelay + delay);
				}
			}
		}

		// Checks the current children rather than the snapshot, and waits a frame at a time until
		// all report their turn complete.
		while(IsAllEnemies((cur) => cur.IsTurnComplete) == false)
		{
			yield return null;
		}

		// If combat ended during the enemy turn, control is not handed back.
		if (m_curState != State.CombatOver)
		{
			m_curState = State.PlayerTurn;
			m_player.StartTurn();
			EventManager.SendSimpleEvent(SimpleEvents.Tutorial1);
		}
	}

	void LateUpdate()
	{
		// Moves to EnemyTurn before starting the coroutine so it starts only once, and only after
		// every enemy is Idle.
		if (m_curState == State.PlayerTurn && m_player.IsTurn == false)
		{
			// check is there any enemy commands executing
			bool ready = true;
			int j = m_enemies.transform.childCount;
			while(--j >= 0)
			{
				var enemy = m_enemies.transform.GetChild(j).GetComponent<CombatEnemy>();
				if (enemy.CurrentState != CombatEnemy.State.Idle)
				{
					ready = false;
					break;
				}
			}

			// all enemies commands completed
			if (ready)
			{
				m_curState = State.EnemyTurn;
				StartCoroutine(UpdateEnemyTurn());
			}
		}

		// Death is checked before victory, so if both happen in the same frame the loss wins.
		if(m_curState != State.CombatOver)
		{
			// player dies
			if (m_player.Health <= 0f)
			{
				SendAnalyticsLevelEnd("death", GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusFail);
				m_curState = State.CombatOver;
				SetPauseButtonEnabled(false);

				// Premium players skip the offer; otherwise the dialog either accepts the failure
				// or restarts with RestartModes.PlayerHealthOnly.
				if (GameManager.IsPremium)
				{
					HandleCombatFailed();
				}
				else
				{
					var dialog = DialogManager.Instance.GetDialog<DialogUseCheat>();
					dialog.UpdateData(() => HandleCombatFailed(), () => RestartCombat(RestartModes.PlayerHealthOnly));
					dialog.Open();
				}
			}
			// player kill all enemies
			else if (m_enemies.transform.childCount == 0)
			{
				SendAnalyticsLevelEnd("win", GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusComplete);
				m_curState = State.CombatOver;
				OnCombatComplete(true);
				SetPauseButtonEnabled(false);
				StopMusic();
				HudMessenger.Instance.ShowVictory();

				// After one second the dialog lists only non-zero kill counts with icons from the
				// prefab of the same index. Closing it ends the location when GameManager has
				// settings, or else fully restarts the combat.
				DelayCall(() =>
						{
							var dialog = DialogManager.Instance.GetDialog<DialogCombatLevelComplete>();
							List<UIItemListUtils.ItemData> killedEnemyDatas = new List<UIItemListUtils.ItemData>();
							for(int i = 0; i < m_killedEnemiesCount.Length; i++)
							{
								if (m_killedEnemiesCount[i] > 0)
									killedEnemyDatas.Add(new UIItemListUtils.ItemData(){icon = GameData.Instance.m_enemyPrefabs[i].GetComponent<CombatEnemy>().Icon, count = m_killedEnemiesCount[i]});
							}

							dialog.UpdateKilledEnemiesList(killedEnemyDatas);
							dialog.Open(() =>
										{
											if (GameManager.Instance.CombatSettings)
											{
												GameManager.Instance.HandleCurrentLocationEnd(true);
											}
											else
											{
												RestartCombat(RestartModes.Full);
											}
										}
							);
						}, 1f);
			}
		}
	}

	/// <summary>
	/// Sets CombatOver at once so LateUpdate skips its checks, and shows the fail dialog without
	/// the one-second delay.
	/// </summary>
	public void Surrender()
	{
		HudMessenger.Instance.ShowDefeat();
		SendAnalyticsLevelEnd("surrender", GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusFail);
		m_curState = State.CombatOver;
		OnCombatComplete(false);

		ShowLevelFailDialog();
	}

	/// <summary>
	/// Records the loss, fades the music and shows the defeat banner before the delayed fail
	/// dialog.
	/// </summary>
	void HandleCombatFailed()
	{
		OnCombatComplete(false);
		StopMusic();

		HudMessenger.Instance.ShowDefeat();

		DelayCall(() =>
			{
				ShowLevelFailDialog();
			}, 1f);
	}

	void ShowLevelFailDialog()
	{
		var dialog = DialogManager.Instance.GetDialog<DialogLostLife>();
		dialog.UpdateData("ID_YOU_LOST");
		dialog.Open(() =>
					{
						if (GameManager.Instance.CombatSettings)
						{
							GameManager.Instance.HandleCurrentLocationEnd(false);
						}
						else
						{
							RestartCombat(RestartModes.Full);
						}
					}
		);
	}

	/// <summary>
	/// Progress changes only for combats started from a map location (GameManager settings). A win
	/// raises location progress, counts non-tutorial wins and runs OnWinAction; a loss spends a
	/// life.
	/// </summary>
	void OnCombatComplete(bool isWin)
	{
		if (GameManager.Instance.CombatSettings)
		{
			if (isWin)
			{
				GameProgress.Instance.IncLocationProgress(GameManager.Instance.CurrentLocation.Index);

				if (!GameManager.Instance.CurrentLocation.IsTutorialLocation)
					GameProgress.Instance.WinsInSessionNoTutorials += 1;

				if (m_combatSettings.OnWinAction != null)
				{
					m_combatSettings.OnWinAction();
				}
			}
			else
			{
				GamePlayer.Instance.SpendLife(true);
			}
		}
	}
	// Is column doesn't contain any enemy
	bool IsFreeColumn(int col)
	{
		foreach(Transform t in m_enemies.transform)
		{
			if (t.GetComponent<CombatEnemy>().Column == col)
				return false;
		}

		return true;
	}

	/// <summary>
	/// Draws m_rows + 1 horizontal and m_columns + 1 vertical lines from the field's position.
	/// </summary>
	void OnDrawGizmos()
	{
		// draw horizontal lines
		Gizmos.color = Color.gray;
		for(int i = 0; i <= m_rows; i++)
		{
			Vector3 start = m_field.transform.localPosition + Vector3.up * i * CellSize.y;
			Gizmos.DrawLine(start, start + Vector3.right * m_fieldSize.x);
		}

		// draw vertical lines
		Gizmos.color = Color.white;
		for(int i = 0; i <= m_columns; i++)
		{
			Vector3 start = m_field.transform.localPosition + Vector3.right * i * CellSize.x;
			Gizmos.DrawLine(start, start + Vector3.up * m_fieldSize.y);
		}
	}

	public void HandleEnemyKilled(CombatEnemy combatEnemy)
	{
		m_killedEnemiesCount[(int)combatEnemy.EnemyId]++;
	}

	void StopMusic()
	{
		// Fades to silence over 0.5 s, then stops; the tween is bound to the music object so
		// PlayMusic can cancel it.
		GameObject go = GameObject.FindGameObjectWithTag("Music");
		if (go)
		{
			var audio = go.GetComponent<AudioSource>();
			LeanTween.value(go, (t) => audio.volume = t, audio.volume, 0f, 0.5f).setOnComplete(() => audio.Stop());
		}
	}

	void PlayMusic()
	{
		GameObject go = GameObject.FindGameObjectWithTag("Music");
		if (go)
		{
			// Cancelling a pending fade-out keeps its completion from stopping the music a restart
			// just resumed.
			LeanTween.cancel(go);
			var audio = go.GetComponent<AudioSource>();

			if (!audio.isPlaying)
				audio.Play();

			if (audio.volume < 1f)
				LeanTween.value(go, (t) => audio.volume = t, audio.volume, m_initilMusicVol, 0.5f);
		}
	}

	/// <summary>
	/// Removes enemies at once, so the next LateUpdate sees no children and runs the victory path.
	/// </summary>
	public void CheatWin()
	{
		for(int i = m_enemies.transform.childCount-1; i >= 0; i--)
		{
			DestroyImmediate(m_enemies.transform.GetChild(i).gameObject);
		}
	}

	public void ToggleDebugPanel()
	{
		DialogManager.Instance.ToggleDebugPanel();
	}

	void SetPauseButtonEnabled(bool isEnabled)
	{
		// Broadcast as an event so the pause button UI can toggle itself.
		var e = new CombatPauseButtonEvent();
		e.isEnabled = isEnabled;
		EventManager.SendEvent(e);
	}

	void SendAnalyticsLevelEnd(string hcEndResult, GameAnalyticsSDK.GA_Progression.GAProgressionStatus gaEndResult)
	{
		Dictionary<CombatWeapon, int> dictUsedWeapons = m_player.UsedWeapons;
		// Keys are lowercase weapon ids and values are use counts formatted with the invariant
		// culture.
		Dictionary<string, string> convertedDict = dictUsedWeapons.ToDictionary(k => k.Key.WeaponItem.Id.ToString().ToLowerInvariant(), v => v.Value.ToString(CultureInfo.InvariantCulture));

		MapLocationInfo curLoc = GameManager.Instance.CurrentLocation;
		// In the editor a placeholder location lets a combat run without a map still send events.
		if (curLoc == null && Application.isEditor)
		{
			curLoc = new MapLocationInfo(0, "Combat Editor Mode Test");
		}

		AnalyticsManager.Instance.Herocraft.LocationEndEvent(curLoc, hcEndResult, convertedDict);
		AnalyticsManager.Instance.GameAnalytics.LocationProgressionEvent(curLoc, gaEndResult);
		AnalyticsManager.Instance.GameAnalytics.ResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, GameData.ResourceCurrencies.Ammo, m_player.UsedAmmo,
			GameData.ResourceItemTypes.All, "combat_end");
	}
}
