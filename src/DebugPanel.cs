/*
 * Developer cheat actions, each a public method that changes one game singleton directly. They
 * cover energy, fullness, lives, coins and ammo on GamePlayer, saved progress on GameProgress, and
 * the active fight or match-three board. Others act on inventory, map unlocks and local
 * notifications. The methods share no state and can be called in any order. Combat and match-three
 * actions first check that their manager instance exists and do nothing when it is absent, while
 * the rest assume their singleton is present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZExtra.SVars;

public class DebugPanel : MonoBehaviour
{
    public void PlayerSetLowEnergy()
    {
        GamePlayer.Instance.Energy = 1;
    }

    public void PlayerSetLowFullness()
    {
        GamePlayer.Instance.Fullness = 1;
    }

    public void PlayerAddLife()
    {
        GamePlayer.Instance.AddLives(1);
    }

    public void PlayerSpendLife()
    {
        GamePlayer.Instance.SpendLife(false);
    }

    public void ResetData()
    {
        GameProgress.Instance.ResetData();
    }

    public void CombatWin()
    {
        if (CombatManager.Instance)
        {
            CombatManager.Instance.CheatWin();
        }
    }

    public void M3Win()
    {
        if (MatchThemUp.Instance)
        {
            MatchThemUp.Instance.CheatWin();
        }
    }

    public void ToggleAudio()
    {
        AudioListener.pause = !AudioListener.pause;
    }

    public void ZeroCoins()
    {
        GamePlayer.Instance.Coins = 0;
    }

    public void AddCoin()
    {
        GamePlayer.Instance.Coins += 1;
    }

    public void Add3Coins()
    {
        GamePlayer.Instance.Coins += 3;
    }

    public void Add5Coins()
    {
        GamePlayer.Instance.Coins += 5;
    }

    public void Add10Coins()
    {
        GamePlayer.Instance.Coins += 10;
    }

    public void CombatRestoreHealth()
    {
        if (CombatManager.Instance)
        {
            CombatManager.Instance.Player.Health = CombatManager.Instance.Player.MaxHealth;
        }
    }

    public void CombatRestoreActionPoints()
    {
        if (CombatManager.Instance)
        {
            CombatManager.Instance.Player.ActionPoints = CombatManager.Instance.Player.MaxActionPoints;
        }
    }

    public void SetEpisodeComplete()
    {
        GameProgress.Instance.SetCurrentEpisodeComplete();
    }

	public void UnlockAllEpisodes()
	{
		// Sets the last unlocked index to the final array index: with 4 episodes it becomes 3.
		GameProgress.Instance.LastEpisodeIndex = (GameData.Instance.Episodes.Length - 1);
	}

    public void LoadDemoScene1()
    {
        // Gives one unit of every weapon item the player holds none of, so the demo scene starts
        // with a full set of weapons; items already held keep their count.
        List<InventoryItemBase> toolItems = Inventory.Instance.AllItems.FindAll(i => i.Group == InventoryItemGroup.Weapon);
        foreach(var item in toolItems)
        {
            if (Inventory.Instance.GetCount(item.Id) == 0f)
            {
                Inventory.Instance.AddItem(item, 1);
            }
        }

        SceneManager.LoadScene("DemoScene1");
    }

    public void UnlockAllLocations()
    {
        MapManager.Instance.UnlockAllLocations();
    }

    /// <summary>
    /// Writes the same value to the combat player and to GamePlayer so both hold that ammo count;
    /// either write is skipped when its instance is absent.
    /// </summary>
    public void CombatSetAmmo(int ammoCount)
    {
        if (CombatManager.Instance)
        {
            CombatManager.Instance.Player.Ammo = ammoCount;
        }
        if (GamePlayer.Instance)
        {
            GamePlayer.Instance.Ammo = ammoCount;
        }
    }

    public void AddSpam(int spamAmount)
    {
        Inventory.Instance.AddItem(InventoryItemId.Spam, spamAmount);
    }

    public void SendNotification(int delaySeconds)
    {
        // The current time in the text makes each test notification distinguishable; it fires
        // after delaySeconds.
        NotificationManager.SendNotification($"Test notification {System.DateTime.Now}", TimeSpan.FromSeconds(delaySeconds));
    }

    public void SendRepeatingMinuteNotification(int delaySeconds)
    {
        // First fires after delaySeconds, then repeats at the minute interval.
        NotificationManager.SendRepeatingNotification($"Test repeating notification {System.DateTime.Now}", TimeSpan.FromSeconds(delaySeconds), RepeatIntervals.Minute);
    }

    public void CancelAllNotifications()
    {
        NotificationManager.CancelAllNotifications();
    }
}
