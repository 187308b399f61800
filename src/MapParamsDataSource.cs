/*
 * Supplies the player's health, fullness and energy as boxed floats in one dictionary that is
 * rewritten every frame, both raw and divided by their maximums. Readers look these values up by
 * key.
 */
using System.Collections.Generic;

public class MapParamsDataSource : DictionaryDataSource
{
    private Dictionary<string, object> m_paramData = new Dictionary<string, object> ();

    /// <summary>
    /// Keys are added once here so that later updates only overwrite them. Add would throw if a key
    /// were added twice.
    /// </summary>
    private void Awake()
    {
        m_paramData.Add("Health", 0f);
        m_paramData.Add("Fullness", 0f);
        m_paramData.Add("Energy", 0f);
        m_paramData.Add("HealthNorm", 0f);
        m_paramData.Add("FullnessNorm", 0f);
        m_paramData.Add("EnergyNorm", 0f);
        UpdateData();
    }

    private void UpdateData()
    {
        m_paramData["Health"] = (float)GamePlayer.Instance.Health;
        m_paramData["Fullness"] = (float)GamePlayer.Instance.Fullness;
        m_paramData["Energy"] = (float)GamePlayer.Instance.Energy;

        // The cast makes this a float division, e.g. 30 out of a maximum of 120 gives 0.25.
        m_paramData["HealthNorm"] = (float)GamePlayer.Instance.Health / GamePlayer.Instance.CharacterParams.MaxHealth;
        m_paramData["FullnessNorm"] = (float)GamePlayer.Instance.Fullness / GamePlayer.Instance.CharacterParams.MaxFullness;
        m_paramData["EnergyNorm"] = (float)GamePlayer.Instance.Energy / GamePlayer.Instance.CharacterParams.MaxEnergy;
    }

    private void Update()
    {
        UpdateData();
    }

    /// <summary>
    /// Returns the live dictionary itself, so callers always see the latest frame's values.
    /// </summary>
    public override Dictionary<string, object> GetData()
    {
        return m_paramData;
    }
}
