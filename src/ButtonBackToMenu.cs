/*
 * Returns to the map when combat settings or match-3 level parameters are set, and otherwise loads
 * the MainMenu scene.
 */
using UnityEngine;

public class ButtonBackToMenu : MonoBehaviour 
{
    private string m_sceneName = "MainMenu";

    public void BackToMenu()
    {
        if (GameManager.Instance.CombatSettings || GameManager.Instance.M3LevelParams)
        {
            GameManager.Instance.LoadMapLevel(null);
        }
        else
        {
            GameManager.Instance.LoadLevel(m_sceneName, false);
        }
    }
}
