/*
 * Places an enemy on the combat grid and runs its turns. Init or the Column setter asks
 * CombatManager for a slot inside the cell, and UpdateInCellId turns that slot into offsets that
 * GetTargetPosition adds to the cell centre. StartTurn either fires the custom AI event or walks
 * toward the player or attacks. It clears IsTurnComplete and sets it again when the tween or
 * animation ends. ApplyDamage lowers health, may knock the enemy back one column, or plays the
 * death animation and destroys the object. OnDestroy then reports the kill to the manager.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using ZExtra.SVars;

public class CombatEnemy : MonoBehaviour {
	public enum State {
		Idle,
		Anim
	}


	[SerializeField] private Sprite m_icon;
	[SerializeField] private CombatManager.EnemyId m_enemyId;
	[SerializeField] private int m_column;
	[SerializeField] private int m_row;
	[SerializeField] private float m_maxHealth;
	[SerializeField] private int m_speed = 1;
	[SerializeField] private SFloat m_health;
	[SerializeField] private int m_damage = 1;
	[SerializeField] private float m_dexterity = 5.0f;
	[SerializeField] private TextMesh m_healthText;
	[SerializeField] private LeanTweenType m_tweenType = LeanTweenType.linear;   
	[SerializeField] private float m_moveTime = 1.0f;
	[SerializeField] private bool m_moveBackOnHit = false;
	[SerializeField] private bool m_dieCritHitOnly = false;
	[SerializeField] private float m_backOnHitTime = 0.5f;
	[SerializeField, Range(0, 1)] private float m_critHitProbability = 0.05f;
	[SerializeField] private int m_shootRange = 1;
	[SerializeField] private int m_killScore;
	[SerializeField] private UnityEvent m_customTurnAI;
	[SerializeField, Range(0, 1)] private float m_hitProbability = 1.0f;
	[SerializeField] private Animator m_animator;
	[SerializeField] private Transform m_headUIPosition;
	[SerializeField] private AudioFootSteps m_audiofootSteps;
	[SerializeField] private AudioPlayRepeat m_audioAttack;
	[SerializeField] private SimpleAudioPlay m_audioStruck;

	private bool m_isTurnComplete;
	private State m_curState;
	private float offsetXInCell;
	private float offsetZInCell;

	public CombatManager.EnemyId EnemyId { get { return m_enemyId; } }
	/// <summary>
	/// Setting the column recomputes the in-cell slot and offsets, but does not move the transform.
	/// </summary>
	public int Column { 
		get { return m_column; }
		set {
			m_column = value;
			UpdateInCellId ();
		}
	}
	public int Row { get { return m_row; } }
	public SFloat Health { get { return m_health; } }
	public bool IsTurnComplete { get { return m_isTurnComplete; } }
	public State CurrentState { get { return m_curState; } }

	/// <summary>
	/// Stays -1 until Init or a column change asks CombatManager for a slot.
	/// </summary>
	public int m_inCellId = -1;
	public int InCellId { get { return m_inCellId; } }
	public float Dexterity { get { return m_dexterity; } }

	public Sprite Icon { get { return m_icon; } }
	public Vector3 HeadUIPosition { get { return m_headUIPosition.position; } }
    public int KillScore { get { return m_killScore; } }

    public void Init(int col, int row) {
		m_column = col;
		m_row = row;
		UpdateInCellId ();
	}

	/// <summary>
	/// Health is reset to m_maxHealth here, so any value serialized in m_health is overwritten. The
	/// percentage text stays hidden until the first hit that does not kill.
	/// </summary>
	void Start () {
		UpdatePosition ();

		m_health = m_maxHealth;
		SFloat healthPercent = m_health / m_maxHealth;
		m_healthText.text = (healthPercent * 100.0f).ToString ("N0");
		m_healthText.gameObject.SetActive (false);
	}

    private void OnDestroy() {
        if (CombatManager.Instance)
        {
            CombatManager.Instance.HandleEnemyKilled(this);
        }
    }

    /// <summary>
    /// Slots form halving levels: level = (int)log2(inCellId + 1), spacing = width / 2^(level+1).
    /// Example: slot 1 gives posId 2, level 1 and offsetX w/4, so the X offset is w/4 + 0 - w/2 =
    /// -w/4. Slot 2 gives posId 3 and w/4 + w/2 - w/2 = +w/4. Each deeper level also lowers Z by
    /// 0.2. Slots 0 and below sit at the cell centre.
    /// </summary>
    private void UpdateInCellId() {
        m_inCellId = -1;
        m_inCellId = CombatManager.Instance.GetInCellId(m_column, m_row);
        Vector2 cellSize = CombatManager.Instance.CellSize;
        int posId = m_inCellId + 1;
        offsetZInCell = m_row * 2;
                
		if (posId > 1) {
            int levelId = (int)Mathf.Log((float)posId, 2.0f);
            float offsetX = cellSize.x / Mathf.Pow(2.0f, levelId + 1);
            offsetZInCell -= levelId * 0.2f;
            offsetXInCell = offsetX + (posId - Mathf.Pow (2.0f, levelId)) * 2.0f * offsetX - cellSize.x * 0.5f;
        } else {
            offsetXInCell = 0.0f;
        }
    }	

	/// <summary>
	/// Dead enemies ignore input. A long press attacks with the flag set only when touch pressure
	/// is at least 0.4, and a short press always attacks with it cleared.
	/// </summary>
	public void HandleInput(bool isLongPress) {
		if (m_health > 0.0f) {
			if (isLongPress) {
				if (TouchManager.Instance.PressureCoef >= 0.4f) {
					CombatManager.Instance.PlayerAttack (this, true);
				}
			} else {
				CombatManager.Instance.PlayerAttack (this, false);
			}
		}
	}

	/// <summary>
	/// Negative damage zeroes health outright. With m_dieCritHitOnly set, positive damage is
	/// ignored entirely. Example: health 10, max 10, damage 3 gives 7, shown as "70".
	/// </summary>
	public void ApplyDamage(float damage, CombatWeapon weapon) {
		m_audioStruck.PlayOneShot (weapon.HitAudioClipRandom);		
		if (m_dieCritHitOnly) {
			if (damage < 0.0f) {
				m_health = 0.0f;
			}
		} else {
			m_health = (damage < 0.0f) ? 0.0f : (m_health.Value - damage);
        }

		// The kill event goes out at once, while Destroy waits until the Death state has been
		// entered and left.
		if (m_health <= 0.0f) {
            GamePlayer.Instance.AddEnemyKilled(EnemyId, weapon.WeaponItem.Id);
            m_health = 0.0f;
			m_healthText.gameObject.SetActive (false);
			string stateName = "Death";
			m_animator.SetTrigger (stateName);
			StartCoroutine (OnAnimStateComplete (stateName, () => {
				Destroy (gameObject);
			}));
			EventManager.SendEvent<CombatEnemyKilled> (new CombatEnemyKilled (this));
		} else {
			SFloat healthPercent = m_health / m_maxHealth;
			m_healthText.text = (healthPercent * 100.0f).ToString ("N0");
			m_healthText.gameObject.SetActive (healthPercent > 0.0f);

			// The enemy is pushed one column back. CurrentState reads Anim until the tween ends,
			// then returns to the state it had before the hit.
			if (m_moveBackOnHit || weapon.GetComponent<WeaponItem>().MoveBackOnHit) {
				m_column += 1;
                UpdateInCellId();

                State prevState = m_curState;
				m_curState = State.Anim;
				m_animator.SetTrigger ("Hit");
                // Random.Range with int arguments returns 0 or 1, which picks one of two animation
                // variants.
                m_animator.SetFloat("HitSelector", Random.Range(0, 2));
                LeanTween.moveLocal (gameObject, GetTargetPosition (m_column), m_backOnHitTime).setEase (m_tweenType).setOnComplete (() => {
					m_curState = prevState;
				});
			}
		}
	}

	public Vector3 GetTargetPosition () {
		return GetTargetPosition (m_column);
	}

	/// <summary>
	/// The cell centre lies along the transform's right and up axes. Z is replaced by
	/// offsetZInCell, and the in-cell X offset is added afterwards.
	/// </summary>
	private Vector3 GetTargetPosition (int col) {
        Vector2 cellSize = CombatManager.Instance.CellSize;
        Vector3 localPos = (col * cellSize.x + cellSize.x / 2.0f) * transform.right + (m_row * cellSize.y + cellSize.y / 2.0f) * transform.up;
		localPos.z = offsetZInCell;
        return localPos + Vector3.right * offsetXInCell;
    }

	private void UpdatePosition () {
		transform.localPosition = GetTargetPosition (m_column);
	}
		
	/// <summary>
	/// When persistent listeners exist they replace the default AI and must set m_isTurnComplete
	/// themselves. This branch does not clear it.
	/// </summary>
	public void StartTurn () {
		if (m_customTurnAI.GetPersistentEventCount () > 0) {
			m_customTurnAI.Invoke ();
		} else {
			m_isTurnComplete = false;

			CombatPlayer player = CombatManager.Instance.Player;

			// Example: enemy at column 5, player at column 1, range 1, speed 2. The gap of 4
			// exceeds 1, so the enemy moves min(4, 2) = 2 steps to column 3, and the tween lasts 2
			// * m_moveTime.
			if (m_column - player.Column > m_shootRange) {
				int moveSteps = Mathf.Min (m_column - player.Column, m_speed);
				m_column -= moveSteps;
	            UpdateInCellId();
                m_animator.SetBool ("Walk", true);
                m_animator.SetFloat("WalkSelector", Random.Range(0, 2));
				if (m_audiofootSteps) {
					m_audiofootSteps.Play ();
				}
                LeanTween.moveLocal (gameObject, GetTargetPosition (m_column), m_moveTime * moveSteps).setEase (m_tweenType).setOnComplete (() => {
					m_animator.SetBool ("Walk", false);
					if (m_audiofootSteps) {
						m_audiofootSteps.Stop ();
					}
					m_isTurnComplete = true;
				});
			} else {
				string stateName = "Attack";
                m_animator.SetFloat("AttackSelector", Random.Range(0, 2));
                m_animator.SetTrigger (stateName);
				if (m_audioAttack) {
					m_audioAttack.Play ();
				}

				// Hit or miss is rolled up front. A miss shows "Miss!" after a fixed 0.7 s, and a
				// hit deals damage only once the Attack state finishes. A critical roll passes -1
				// instead of m_damage.
				bool isHit = Random.value < m_hitProbability;
				if (!isHit) {
					LeanTween.delayedCall (gameObject, 0.7f, ()=> {
						HandleAttackMiss();
					});
				}
				StartCoroutine (OnAnimStateComplete (stateName, () => {
					if (isHit) {
						player.ApplyDamage ((Random.value < m_critHitProbability) ? -1 : m_damage, EnemyId);
					}
					m_isTurnComplete = true;
					if (m_audioAttack) {
						m_audioAttack.Stop ();
					}
				}));
			}
		}
	}

	private void HandleAttackMiss() {
		HudMessenger.Instance.AddHealthLost(transform.position, "Miss!", Color.yellow);
	}

	/// <summary>
	/// Coroutine turn: when the enemy stands exactly one column from the player, it first retreats
	/// m_speed columns and waits for that tween. It then always attacks and applies damage after
	/// the Attack state ends.
	/// </summary>
	public void MarauderTurnAI () {
		StartCoroutine (DoMarauderTurnAI ());
	}

	private IEnumerator DoMarauderTurnAI () {
		m_isTurnComplete = false;

		CombatPlayer player = CombatManager.Instance.Player;
		bool isWalkComplete = true;
		if (m_column - player.Column == 1) {
			isWalkComplete = false;
			m_column += m_speed;
            UpdateInCellId();
            m_animator.SetBool ("WalkBack", true);
			if (m_audiofootSteps) {
				m_audiofootSteps.Play ();
			}
			LeanTween.moveLocal(gameObject, GetTargetPosition (m_column), m_moveTime * m_speed).setEase(m_tweenType).setOnComplete(()=> {
				m_animator.SetBool ("WalkBack", false);
				if (m_audiofootSteps) {
					m_audiofootSteps.Stop ();
				}
				isWalkComplete = true;
			});
		}

		while (!isWalkComplete) {
			yield return null;
		}

		string stateName = "Attack";
		bool isHit = Random.value < m_hitProbability;
		if (!isHit) {
			LeanTween.delayedCall (gameObject, 0.7f, ()=> {
				HandleAttackMiss();
			});
		}
        m_animator.SetFloat("AttackSelector", Random.Range(0, 2));
        m_animator.SetTrigger (stateName);
		if (m_audioAttack) {
			m_audioAttack.Play ();
		}
		yield return StartCoroutine (OnAnimStateComplete (stateName, () => {
			if (m_audioAttack) {
				m_audioAttack.Stop ();
			}
		}));

		if (isHit) {
			player.ApplyDamage ((Random.value < m_critHitProbability) ? -1 : m_damage, EnemyId);
		}

		m_isTurnComplete = true;
	}

	/// <summary>
	/// Waits first for layer 0 to enter the named state, because a trigger takes effect on a later
	/// frame. It then waits for the state to end and runs the action.
	/// </summary>
	private IEnumerator OnAnimStateComplete(string stateName, System.Action action) {
		if (!m_animator.GetCurrentAnimatorStateInfo (0).IsName (stateName)) {
			while (!m_animator.GetCurrentAnimatorStateInfo (0).IsName (stateName)) {
				yield return null;
			}
		}
		while (m_animator.GetCurrentAnimatorStateInfo (0).IsName (stateName)) {
			yield return null;
		}

		action ();
	}
}
