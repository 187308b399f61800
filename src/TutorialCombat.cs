/*
 * Places the current step's click rect over one enemy, converting its viewport position into
 * canvas reference units. The dialog is pivoted to sit below or above that point, and then the
 * shared step runs.
 */
using Galdera.IsoTargetUtils;
using UnityEngine;

public class TutorialCombat : TutorialBase
{
	public void AdjustRectToZombie()
	{
	    CombatEnemy target = null;
	    float maxY = float.MinValue;
	    float minX = float.MaxValue;
	    CombatManager.Instance.AggregateEnemies(
	        (res, enemy) =>
	        {
	            // The pick is replaced whenever an enemy is higher or further left than the last
	            // one kept, so the result depends on enumeration order.
	            if (enemy.transform.position.y > maxY || enemy.transform.position.x < minX)
	            {
	                target = enemy;
	                minX = enemy.transform.position.x;
	                maxY = enemy.transform.position.y;
	            }

	            return 0f;
	        }, 0f
	    );

        var rect = GetComponentInParent<UnityEngine.UI.CanvasScaler>().referenceResolution;

        var screenPos = Camera.main.WorldToViewportPoint(target.transform.position);
        // The factor reduces to reference height times aspect; for example, viewport x 0.5 at
        // height 1080 and aspect 16/9 gives 960.
        screenPos.x *= rect.x * Camera.main.aspect * rect.y / rect.x;
        screenPos.y *= rect.y;
        screenPos.z = 0;

        CurrentStep.m_clickRect.anchoredPosition = screenPos;

        Vector2 newAnchor;

        var pivot = CurrentStep.m_dialog.pivot;

        var cornerPositions = target.gameObject.GetWorldCorners();

        // If the dialog's height fits below the enemy's screen y, it hangs from the enemy's first
        // corner. Otherwise it rests on the attack panel's second corner, or on the enemy's when
        // no panel exists.
        if (CurrentStep.m_dialog.rect.height <= screenPos.y)
        {
            pivot = new Vector2(pivot.x, 1);

            newAnchor = new Vector2(screenPos.x, Camera.main.WorldToViewportPoint(cornerPositions[0]).y * rect.y);
        }
        else
        {
            var attackPanel = FindObjectOfType<CombatAttackPanel>();
            if (attackPanel)
            {
                cornerPositions = attackPanel.gameObject.GetWorldCorners();
            }

            pivot = new Vector2(pivot.x, 0);
            newAnchor = new Vector2(screenPos.x, Camera.main.WorldToViewportPoint(cornerPositions[1]).y * rect.y);
        }

        CurrentStep.m_dialog.pivot = pivot;
        CurrentStep.m_dialog.anchoredPosition = newAnchor;

		StartCoroutine(SimpleStep(CurrentStep));
	}
}
