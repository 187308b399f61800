/*
 * Fills in the left and right combat move prices from game data once, when the panel starts.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CombatMainPanel : MonoBehaviour
{
    [SerializeField] private TextMesh m_textPriceMoveLeft;
    [SerializeField] private TextMesh m_textPriceMoveRight;

    private void Start()
	{
        m_textPriceMoveLeft.text = GameData.Instance.CombatMoveLeftPrice.ToString();
        m_textPriceMoveRight.text = GameData.Instance.CombatMoveRightPrice.ToString();
	}
}
