/*
 * Show stores the target enemy, the attack callback and an anchor position, and then scales the
 * panel in. Update closes the panel on stray clicks and moves it each frame around that anchor.
 */
using UnityEngine;
using System;

public class CombatAttackPanel : MonoBehaviour
{
	[SerializeField] TextMesh m_text;
	[SerializeField]
  TextMesh m_critText;
	Action m_onAttack;
	CombatEnemy m_enemy;
	Vector3 m_showPos;
	public void SetText(string text, string critText)
	{
		m_text.text = text;
		m_critText.text = critText;
	}
	
	public bool IsShownForEnemy(CombatEnemy enemy)
	{
		// Both checks are needed, because a hidden panel still remembers its last enemy.
		return enemy == m_enemy && this.gameObject.activeSelf;
	}
	
	public void Show(CombatEnemy enemy, Action onAttack)
	{
		this.m_enemy = enemy;
		this.m_onAttack = onAttack;
		var pos = enemy.HeadUIPosition;
		// The panel keeps its own depth, so only x and y follow the enemy's head.
		pos.z = this.transform.position.z;
		this.transform.position = pos;
		this.m_showPos = pos;
		this.gameObject.SetActive(true);
		LeanTween.scale(this.gameObject, Vector3.one, 0.35f).setFrom(Vector3.zero).setEase(LeanTweenType.easeOutBack);
	}
	
	public void Hide()
	{
		this.gameObject.SetActive(false);
	}
	
	public void OnAttackButton()
	{
		// With no callback set, a press does nothing and the panel stays open.
		if (m_onAttack != null)
		{
			m_onAttack();
			this.Hide();
		}
	}
  void Update()
  {
    if (Input.GetMouseButtonUp(0))
    {
      var hit = InputManager.Instance.HitObject;
      // A click on the panel, on any enemy, or on UI keeps the panel open.
      if (hit != this.gameObject &&
         (hit == null ||
          hit.GetComponent<CombatEnemy>() == null))
      {
    		if (InputManager.Instance.IsPointerOverUnityUI() == false)
    			this.Hide();
      }
    }
    
    var speed = Time.time * 0.25f;
    
    var pos = this.transform.position;
    // The Perlin noise value (0 to 1) is remapped to -1 to 1, so the panel stays within 0.12 of
    // m_showPos. For example, a noise value of 0.75 gives +0.06.
    pos.x = this.m_showPos.x + 0.12f * ((Mathf.PerlinNoise(speed, 0) * 2) - 1);
    pos.y = this.m_showPos.y + 0.12f * ((Mathf.PerlinNoise(0, speed) * 2) - 1);

    this.transform.position = pos;
  }
}
