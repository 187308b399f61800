/*
 * Holds one snapshot of collected resources, high score, energy level and time left, and writes it
 * back into the caller's variables through ref parameters.
 */
using System.Collections.Generic;

using static MatchItemParams;

using ZExtra.SVars;

public class M3GameStatistics
{
    private Dictionary<MatchBranches, SFloat> collectedResources;
    private float hiscores;
    private float energyLevel;
    private float timeLeft;

    public M3GameStatistics(Dictionary<MatchBranches, SFloat> collectedResources, float hiscores, float energyLevel, float timeLeft)
    {
        // Copies the entries into a new dictionary, so adding or removing keys in the caller's
        // dictionary later leaves the snapshot unchanged.
        this.collectedResources = new Dictionary<MatchBranches, SFloat>(collectedResources);
        this.hiscores = hiscores;
        this.energyLevel = energyLevel;
        this.timeLeft = timeLeft;
    }

    public void RestoreStatistics(ref Dictionary<MatchBranches, SFloat> collectedResources, ref float hiscores, ref SFloat energyLevel, ref float timeLeft)
    {
        // Hands out a fresh dictionary each time, so the caller can edit the result and the same
        // snapshot can still be restored again.
        collectedResources = new Dictionary<MatchBranches, SFloat>(this.collectedResources);
        hiscores = this.hiscores;
        energyLevel = (SFloat)this.energyLevel;
        timeLeft = this.timeLeft;
    }
}
