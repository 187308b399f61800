/*
 * Shows the energy level as a whole-number label, checking every frame and redrawing only when the
 * value changes.
 */
using UnityEngine;

public class M3EnergyValueUpdater : MonoBehaviour {

	private float prevEnergyLevel;

	private TextMesh textMesh;

    void Start () {
		textMesh = gameObject.GetComponent<TextMesh>();
		prevEnergyLevel = MatchThemUp.Instance.EnergyLevel;

		UpdateText(prevEnergyLevel);
	}
	
	// Update is called once per frame
	void Update () {
		if (prevEnergyLevel != MatchThemUp.Instance.EnergyLevel)
		{
			prevEnergyLevel = MatchThemUp.Instance.EnergyLevel;
			UpdateText(prevEnergyLevel);
		}
	}

    private void UpdateText(float value)
    {
        // N0 drops decimals and adds culture group separators, e.g. 1234.6 becomes 1,235 under an
        // English culture.
        textMesh.text = value.ToString("N0");
    }
}
