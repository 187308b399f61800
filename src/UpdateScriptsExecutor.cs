/*
 * Runs one-time data upgrade scripts whose DataVersion exceeds the stored version, in ascending
 * order, after rejecting any list that contains duplicate versions. The stored version rises by
 * one after each script finishes, so a script that throws runs again next time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UpdateScriptsExecutor
{
	static List<IUpdateScript> m_updateScripts;
	static int m_dataVersion = 0;

	const string c_versionKey = "UpdateScriptsExecutorDataVersion";

	public static void Run()
	{
		SetupDataVersion();
		if (!FillAndCheckUpdateScripts())
		{
			Debug.LogError("UpdateScriptsExecutor: invalid update scripts");
			return;
		}
		foreach(var script in m_updateScripts)
		{
			script.Run();
			// Versions must be consecutive: a stored 0 with scripts 1 and 2 ends at 2, matching
			// the last script.
			IncreaseDataVersion();
		}
	}

	static void SetupDataVersion()
	{
		m_dataVersion = ZPlayerPrefs.GetInt(c_versionKey, 0, true);
	}
	static void IncreaseDataVersion()
	{
		++m_dataVersion;
		ZPlayerPrefs.SetInt(c_versionKey, m_dataVersion, true);
	}

	static bool FillAndCheckUpdateScripts()
	{
		var allScripts = new List<IUpdateScript>()
		{
			new _1ConvertToSPlayerPrefs(),
			//add new update scripts here
		};
		foreach(var script in allScripts)
		{
			var scriptWithSameDataVersion = allScripts.Find(s => (s != script && s.DataVersion == script.DataVersion));
			if (scriptWithSameDataVersion != null)
			{
				Debug.LogErrorFormat("UpdateScriptsExecutor: there are two update scripts with same DataVersion {0}: {1} and {2}", script.DataVersion, script, scriptWithSameDataVersion);
				return false;
			}
		}

		m_updateScripts = new List<IUpdateScript>(
			allScripts.Where(s => s.DataVersion > m_dataVersion).OrderBy(s => s.DataVersion));
		return true;
	}
}
