/*
 * Lets a bonus floating button decide whether it may be dragged, based on its bonus type, an
 * optional energy check and MatchThemUp's selection rule. Before FloatingButton's own start logic
 * runs, it also sets the offset of the dragged object.
 */
using UnityEngine;

public class BonusFloatingButton : FloatingButton
{
    M3BonusType.BonusType bonusType;

    [SerializeField]
    bool m_checkEnergyLevel;

    void Start()
    {		
        OnStart();
    }

    protected override void OnStart()
    {
        // Read first because the canBeDragged getter checked just below depends on it.
        bonusType = GetComponent<M3BonusType>().Bonus;

        if (canBeDragged == true && objectToDrag != null)
        {
            Renderer renderer = objectToDrag.GetComponent<Renderer>();
            if (renderer == null)
            {
                DraggingObjectOffset = Vector3.zero;
            }
            else
            {
                // The offset is the renderer's height times a factor. For example, a height of 2
                // and a factor of 0.5 lift the dragged object by 1 unit.
                DraggingObjectOffset = new Vector3(0, renderer.bounds.size.y * MatchThemUp.Instance.DraggingItemYOffset, 0);
            }
            DraggingObjectOffsetDelay = MatchThemUp.Instance.DraggingItemOffsetDelay;
        }

        base.OnStart();
    }

    public override bool canBeDragged
    {
        get
        {
            // Clock bonuses can never be dragged, whatever their energy.
            if (bonusType == M3BonusType.BonusType.Clock)
            {
                return false;
            }
            if (m_checkEnergyLevel == true)
            {
                return MatchThemUp.Instance.IsEnougBonusEnergy(bonusType) && MatchThemUp.Instance.CanSelectBonus();
            }
            return MatchThemUp.Instance.CanSelectBonus();
        }
    }
}
