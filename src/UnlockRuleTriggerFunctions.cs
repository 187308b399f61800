/*
 * Maps trigger names to predicates: QuestFlag checks for a nonzero stored "quest." flag, and
 * CompleteEpisode marks the current episode complete and always returns true.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public static class UnlockRuleTriggerFunctions 
{
	public static Dictionary<string, Func<string[], bool>> s_funcMap = new Dictionary<string, Func<string[], bool>> 
	{
		{"QuestFlag", QuestFlag},
		{"CompleteEpisode", CompleteEpisode},
	};


	private static bool QuestFlag(string[] args)
	{
		return PlayerPrefs.GetInt("quest." + args[0].Trim(), 0) != 0;
	}

	private static bool CompleteEpisode(string[] args)
	{
		GameProgress.Instance.SetCurrentEpisodeComplete();
		return true;
	}
}
