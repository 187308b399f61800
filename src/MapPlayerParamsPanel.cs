/*
 * Changes the player's health on key release: U adds 10, J subtracts 10 and Y sets it to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapPlayerParamsPanel : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.U))
        {
            GamePlayer.Instance.Health += 10;
        }
            
        if (Input.GetKeyUp(KeyCode.J))
        {
            GamePlayer.Instance.Health -= 10;
        }

        if (Input.GetKeyUp(KeyCode.Y))
        {
            GamePlayer.Instance.Health = 1;
        }
    }
}
