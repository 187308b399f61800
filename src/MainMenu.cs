/*
 * Menu button handlers that each ask GameManager to load one scene by name, always passing false.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour 
{
    public void OpenMap()
    {
        GameManager.Instance.LoadLevel("TestDrawing", false);
    }

    public void OpenNewMap()
    {
        GameManager.Instance.LoadLevel("Demo", false);
    }

    public void OpenMatch3()
    {
        GameManager.Instance.LoadLevel("matchthemup", false);
    }

    public void OpenCombat()
    {
        GameManager.Instance.LoadLevel("Combat", false);
    }
}
