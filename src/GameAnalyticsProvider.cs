/*
 * Turns game events into GameAnalytics calls: purchases become business events, resource changes
 * become resource events, and location start and end become progression events. Shop visits and
 * tutorial steps become design events, which all pass through one builder that joins their
 * segments with colons.
 */
using Assets.Scripts.Analytics;
using GameAnalyticsSDK;
using System;
using System.Globalization;
using UnityEngine;

public class GameAnalyticsProvider : MonoBehaviour
{
    public void PurchaseEvent(string itemId, double itemPrice, string currency, string itemType, string cartType)
    {
        // Converts the price into whole hundredths; Convert.ToInt32 rounds to the nearest value,
        // so 1.99, stored as 198.99999..., still gives 199 rather than the 198 a cast would give.
        var amount = Convert.ToInt32(itemPrice * 100);
        GameAnalytics.NewBusinessEvent(currency, amount, itemType, itemId, cartType);
    }

    public void ResourceEvent(GA_Resource.GAResourceFlowType flowType, GameData.ResourceCurrencies currency, 
        int amount, GameData.ResourceItemTypes itemType, string itemId)
    {
        GameAnalytics.NewResourceEvent(flowType, currency.ToString(), Convert.ToSingle(amount), itemType.ToString(), itemId);
    }

    #region Location Start and End events

    public void LocationProgressionEvent(MapLocationInfo location, GA_Progression.GAProgressionStatus status)
    {
        var episode = location.Episode != null ? location.Episode.NameTextId : string.Empty;
        var textNameId = location.Id;

        episode = ReplaceWrongSymbols(episode);
        textNameId = ReplaceWrongSymbols(textNameId);

        GameAnalytics.NewProgressionEvent(status, episode, textNameId, location.Progress.ToString(CultureInfo.InvariantCulture));
    }

    #endregion

    #region Shop open event

    public void ShopOpenDesignEvent(string shopId)
    {
        DesignEvent("shopOpen", shopId);
    }

    #endregion

    #region Tutorial event

    public void TutorialDesignEvent(string stepTextId, TutorialBase.StepStates stepState)
    {
        DesignEvent("tutorial", stepTextId, stepState.ToString());
    }

    #endregion

    public void DesignEvent(params string[] segments)
    {
        GameAnalytics.NewDesignEvent(GetDesignEventString(segments));
    }

    /// <summary>
    /// Appends every segment with a trailing colon and then drops the last one, so ("tutorial",
    /// "Step1", "Started") gives "tutorial:Step1:Started".
    /// </summary>
    private string GetDesignEventString(params string[] segments)
    {
        var sb = new System.Text.StringBuilder();

        foreach (var segment in segments)
        {
            sb.Append(string.Concat(segment, ':'));
        }

        sb = sb.Remove(sb.Length - 1, 1);
        return sb.ToString();
    }

    /// <summary>
    /// Turns every apostrophe into an underscore, so "Hero's Rest" becomes "Hero_s Rest".
    /// </summary>
    private string ReplaceWrongSymbols(string input)
    {
        return input.Replace(@"'", "_");
    }

}
