/*
 * Upgrade script for data version 1 that copies known preference keys from Unity PlayerPrefs into
 * SPlayerPrefs. Each key is read with the type recorded in a key-to-type table. Keys absent from
 * PlayerPrefs are skipped, and the old entries are not deleted here.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Utils;

public class _1ConvertToSPlayerPrefs : IUpdateScript 
{
	public int DataVersion
	{
		get 
		{ 
			// This script runs only while the stored data version is still 0.
			return 1; 
		}
	}

	enum PrefsTypes 
	{
		Int,
		Float,
		Bool,
		String,
		DateTime,
	}

	public void Run() 
	{
		var prefs = new Dictionary<string, PrefsTypes>()
		{
			//PlayerConfig
			{"PlayerCoins", PrefsTypes.Int},
			{"PlayerAmmo", PrefsTypes.Int},
			{"LastLifeRefillTime", PrefsTypes.String},
			{"LivesCount", PrefsTypes.Int},
			{"MaxLivesCount", PrefsTypes.Int},
			{"PlayerFullness", PrefsTypes.Int},
			{"PlayerEnergy", PrefsTypes.Int},
			{"PlayerHealth", PrefsTypes.Int},
			{"Inventory", PrefsTypes.String},
			//RPGPlayer
			{"PlayerLevel:0", PrefsTypes.Int},
			//GameProgress
			{"VisitedLocations", PrefsTypes.String},
			//ScoreManager
			{"ScoreTable:EnemyKills", PrefsTypes.Int},
			//DailyBonusUpdateData
			{"DailyBonus.LastDateRecieved", PrefsTypes.DateTime},
			{"DailyBonus.LastDayNumberRecieved", PrefsTypes.Int},
		};
		//GameProgress
		int COUNT_OF_LOCATIONS = 30;
		// Adds the keys Location:0:0 through Location:0:29.
		for (int i = 0; i < COUNT_OF_LOCATIONS; ++i)
		{
			prefs.Add("Location:0:" + i, PrefsTypes.Int);
		}

		foreach (var pair in prefs)
		{
			// Missing keys are skipped so that defaults are never written into the new store.
			if (!UnityEngine.PlayerPrefs.HasKey(pair.Key))
			{
				continue;
			}
			switch (pair.Value) 
			{
			case PrefsTypes.Bool:
				{
					// PlayerPrefs has no native bool or DateTime getter, so PlayerPrefsHelper
					// reads these two types.
					bool v = Assets.Scripts.Utils.PlayerPrefsHelper.GetBool(pair.Key);
					ZExtra.SPlayerPrefs.SPlayerPrefs.SetBool(pair.Key, v);
					break;
				}
			case PrefsTypes.DateTime:
				{
					DateTime v = Assets.Scripts.Utils.PlayerPrefsHelper.GetDateTime(pair.Key);
					ZExtra.SPlayerPrefs.SPlayerPrefs.SetDateTime(pair.Key, v);
					break;
				}
			case PrefsTypes.Float:
				{
					float v = UnityEngine.PlayerPrefs.GetFloat(pair.Key);
					ZExtra.SPlayerPrefs.SPlayerPrefs.SetFloat(pair.Key, v);
					break;
				}
			case PrefsTypes.Int:
				{
					int v = UnityEngine.PlayerPrefs.GetInt(pair.Key);
					ZExtra.SPlayerPrefs.SPlayerPrefs.SetInt(pair.Key, v);
					break;
				}
			case PrefsTypes.String:
				{
					string v = UnityEngine.PlayerPrefs.GetString(pair.Key);
					ZExtra.SPlayerPrefs.SPlayerPrefs.SetString(pair.Key, v);
					break;
				}
			}
		}
	}
}
