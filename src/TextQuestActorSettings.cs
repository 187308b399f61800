/*
 * Sits on each text-quest prefab beside its DialogueTreeContainer: the actors who may speak (the
 * dialogue actor id, its localized name and avatar), the hero's name and avatar, and the base price
 * that the start of the quest costs.
 */
using System;
using UnityEngine;

public class TextQuestActorSettings : MonoBehaviour
{
    [Serializable]
    public class ActorDescriptor
    {
        public string m_actorId;
        public string m_actorNameId;
        public Sprite m_avatar;
    }

    [SerializeField] private ActorDescriptor[] m_actors;
    [SerializeField] private string m_heroNameId;
    [SerializeField] private Sprite m_heroAvatar;
    [SerializeField] private int m_basePrice;

    public ActorDescriptor[] Actors { get { return m_actors; } }
    public string HeroNameId { get { return m_heroNameId; } }
    public Sprite HeroAvatar { get { return m_heroAvatar; } }
    public int BasePrice { get { return m_basePrice; } }
}
