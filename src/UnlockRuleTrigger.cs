/*
 * Serializable unlock rule data, where a trigger is either a location and level or a named
 * function with string arguments, each parsed from text by SetFromString.
 */
using System;

[Serializable]
public class UnlockRuleTrigger
{
	public string m_location;
	public int m_level;

	public string m_funcName;
	public string[] m_funcParams;

	public bool IsFunction
	{
		get
		{
			return !string.IsNullOrEmpty(m_funcName);
		}
	}

	public void SetFromString(string str)
	{
		if (str.Contains("["))
		{
			string[] dataDescr = str.Split(new char[] {'[', ']'});

			m_location = dataDescr[0].Trim();
			// "Forest [3]" splits into "Forest ", "3" and "", giving location Forest and
			// zero-based level 2.
			m_level = int.Parse(dataDescr[1].Trim()) - 1;
		}
		else
		{
			string[] dataDescr = str.Split(new char[] {'(', ')'});
			m_funcName = dataDescr[0].Trim();
			// "QuestFlag(a, b)" gives the arguments "a" and " b", which are left untrimmed.
			m_funcParams = dataDescr[1].Split(new char[] {','});
		}
	}

	public bool CallFunc()
	{
		return UnlockRuleTriggerFunctions.s_funcMap[m_funcName](m_funcParams);
	}
	
}

[Serializable]
public class UnlockRuleAction
{
	public string m_location;
	public MapLocation.State m_state;
}

[Serializable]
public class UnlockRule
{
	public int episodeIndex;
	public UnlockRuleTrigger[] m_triggers;
	public UnlockRuleAction[] m_actions;
}
