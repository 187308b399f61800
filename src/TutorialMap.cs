/*
 * Map tutorial whose public methods act as custom step logic, each doing its own setup before
 * running the shared step. A step is passed at once when the combat location is already complete.
 * When energy is already full, the tutorial is disabled instead.
 */
using System.Collections;
using UnityEngine;

public class TutorialMap : TutorialBase 
{
    [SerializeField]
    private MapHudItemsPanel mapHudItemsPanel;

    public void LookAtParams()
    {
        StartCoroutine(CoLookAtParams());
    }

    public void ClickStartLevel()
    {
        StartCoroutine(CoClickStartLevel(1.2f));
    }

    private IEnumerator CoClickStartLevel(float delay)
    {
        yield return StartCoroutine(WaitForSeconds(delay));

        var dialog = DialogManager.Instance.GetDialog<DialogM3LevelStart>();
        // The player's location is entered only when the start dialog is not already open.
        if (!dialog.IsOpen)
        {
            MapManager.Instance.GetPlayerMapLocation().Enter(MapButton.InputModes.Click);
        }
        
        yield return StartCoroutine(SimpleStep(CurrentStep));
    }

    private IEnumerator CoLookAtParams()
    {
        yield return StartCoroutine(WaitForSeconds(0.4f));

        // Time stays frozen for the whole step, and SimpleStep waits on real time, so it still
        // advances.
        Time.timeScale = 0;
        yield return StartCoroutine(SimpleStep(CurrentStep));
        Time.timeScale = 1;
    }

    public void CheckEnergy()
    {
        // Energy is truncated to an int before the comparison, so 9.9 against a maximum of 10
        // still counts as below.
        if ((int) GamePlayer.Instance.Energy < GamePlayer.Instance.CharacterParams.MaxEnergy)
        {
            StartCoroutine(SimpleStep(CurrentStep));
        }
        else
        {
            DisableTutorial();
        }
    }

    public void ToogleFoodPanel()
    {
        mapHudItemsPanel.TogglePanel(0);
        StartCoroutine(SimpleStep(CurrentStep));
    }

    public void GoToSecondLevel()
    {
        if (!GameProgress.Instance.TutorialCombatLocationComplete)
        {
            StartCoroutine(SimpleStep(CurrentStep));
        }
        else
        {
            StartNextStep();
        }
    }
}
