/*
 * Manages the dialogue actors placed as direct children, keyed by their actorName.
 * SetAvailableActors shows only the listed actors and fills in their localized name and avatar.
 * BringToForeground moves one actor to the top of the sibling order and gives it the foreground
 * colour, while the previous top actor gets the background colour.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;

public class UIActorForegroundController : MonoBehaviour 
{
	public Color backgroundColor;
	public Color foregroundColor;

	private Dictionary<string, GameObject> m_actors = new Dictionary<string, GameObject>();

	private void Awake() 
	{
		foreach (Transform child in transform)
		{
			DialogueActor actor = child.gameObject.GetComponent<DialogueActor>();
			if (actor == null)
				continue;

			// Dictionary.Add throws on a duplicate actor name.
			m_actors.Add(actor.actorName, actor.gameObject);
		}
	}

	public void SetAvailableActors(TextQuestActorSettings.ActorDescriptor[] actorDescr)
	{
		foreach (KeyValuePair<string, GameObject> actor in m_actors)
		{
			actor.Value.SetActive(false);
		}

		foreach (TextQuestActorSettings.ActorDescriptor ad in actorDescr)
		{
			GameObject actor;
			// Descriptors whose id matches no child actor are skipped.
			if (m_actors.TryGetValue(ad.m_actorId, out actor))
			{
				actor.SetActive(true);
				TextUtils.TextLocalization txtLoc = actor.transform.GetComponentInChildren<TextUtils.TextLocalization>();
				txtLoc.TextID = ad.m_actorNameId;
				
				Image actorIcon = actor.transform.FindChild("OpponentAvatar").GetComponent<Image>();
				actorIcon.sprite = ad.m_avatar;
				actorIcon.SetNativeSize();
			}
		}
	}

	public bool HasActor(string actorName)
	{
		return m_actors.ContainsKey(actorName);
	}

	public void BringToForeground(string actorName)
	{
		GameObject actorGO = m_actors[actorName];

		GameObject topGO = FindTopActor();
		setColor(actorGO.transform, foregroundColor);

		if (actorGO.Equals(topGO))
			return;

		// Swapping indices with the actor X at 1 and the top actor T at 3 turns [A,X,B,T] into
		// [A,T,B,X], so only these two trade places.
		int temp = actorGO.transform.GetSiblingIndex();
		actorGO.transform.SetSiblingIndex(topGO.transform.GetSiblingIndex());
		topGO.transform.SetSiblingIndex(temp);

		setColor(topGO.transform, backgroundColor);
	}
	
	private GameObject FindTopActor()
	{	
		// Inactive actors count as well, and with no actors the loop is skipped and null is
		// returned.
		GameObject topActor = m_actors.FirstOrDefault().Value;
		foreach (GameObject actor in m_actors.Values)
		{
			if (actor.transform.GetSiblingIndex() > topActor.transform.GetSiblingIndex())
			{
				topActor = actor;
			}
		}
		return topActor;
	}

	public void AllToBackground()
	{
		// Every direct child is tinted, not only the registered actors.
		foreach (Transform actorTransf in transform)
		{
			setColor(actorTransf, backgroundColor);
		}
	}

	protected void setColor(Transform root, Color color)
	{
		Image image = root.gameObject.GetComponent<Image>();
		image.color = color;

		// A child's Image takes precedence over its Text, and the recursion reaches every depth.
		foreach (Transform child in root)
		{
			Text txt = null;
			image = child.GetComponent<Image>();
			if (image != null)
			{
				image.color = color;
			}
			else if ((txt = child.GetComponent<Text>()) != null)
			{
				txt.color = color;
			}
			if (child.childCount > 0)
				setColor(child, color);
		}
	}
}
