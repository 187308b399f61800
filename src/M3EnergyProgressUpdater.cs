/*
 * Feeds the game's energy level into a progress bar as a percentage. It polls every frame and
 * writes to the bar only when the percentage changes.
 */
using UnityEngine;

public class M3EnergyProgressUpdater : MonoBehaviour {

	private float prevPrecents;

	private GUIProgressBar progressBar;

    void Start () {
		progressBar = gameObject.GetComponent<GUIProgressBar>();
		prevPrecents = GetEnergyPercents();
		progressBar.Value = prevPrecents;
	}
	
	void Update () {
		if (prevPrecents != GetEnergyPercents())
		{
			prevPrecents = GetEnergyPercents();
			progressBar.Value = prevPrecents;
		}
	}

	private float GetEnergyPercents()
	{
        // Caps the value at 100 once energy reaches or passes the bar maximum.
        if (MatchThemUp.Instance.EnergyLevel >= MatchThemUp.Instance.EnergyBarMaxLevel)
		{
			return 100;
		}
		return MatchThemUp.Instance.EnergyLevel / MatchThemUp.Instance.EnergyBarMaxLevel * 100;
	}
}
