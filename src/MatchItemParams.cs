/*
 * Describes a match item: its type, its identity as a branch and level, an icon, and random sounds
 * for placing and taking it. MatchItemID is a serializable key whose equality and hash use both
 * branch and level, so equal ids match in dictionaries and comparisons. Awake builds random
 * pickers for both clip arrays, and the clip properties return null when the picker gives a
 * negative index.
 */
using UnityEngine;
using Assets.Scripts.Utils;

public class MatchItemParams : MonoBehaviour
{
    [System.Serializable]
    public class MatchItemID
    {
        public MatchItemID(MatchBranches branch, int level)
        {
            this.branch = branch;
            this.level = level;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            MatchItemID id = obj as MatchItemID;
            if (id == null)
            {
                return false;
            }

            return id.branch == this.branch && id.level == this.level;
        }

        public bool Equals(MatchItemID other)
        {
            // The argument must be non-null; unlike the object overload, this one does no null
            // check.
            return other.branch == this.branch && other.level == this.level;
        }

        public override int GetHashCode()
        {
            // Branch goes in the high bits and level in the low 16, e.g. Food (3) at level 2 gives
            // 3<<16 | 2 = 196610; the inspector limits levels to 0-4.
            return (int)branch << 16 | level;
        }

        [SerializeField]
        private MatchBranches branch;
        public MatchBranches Branch
        {
            get { return branch; }
        }

        [SerializeField]
        [Range(0, 4)]
        private int level;
        public int Level
        {
            get { return level; }
        }
    }

    public enum ItemTypes
    {
        Default,
        Basic,
        Universal,
        Creature,
        Obstacle
    }

    public enum MatchBranches
    {
        Base,
        Universal,
        Ammunition,
        Food,
        Money,
        Fuel
    }

    [SerializeField]
    private GameObject icon;

    public GameObject Icon
    {
        get
        {
            return icon;
        }

    }

    [SerializeField]
    private ItemTypes itemType;

    public ItemTypes ItemType
    {
        get { return itemType; }
    }

    [SerializeField]
    public MatchItemID itemId;

    public MatchBranches Branch
    {
        get { return itemId.Branch; }
    }

    public int ItemLevel
    {
        get { return itemId.Level; }
    }

    [SerializeField]
    private AudioClip[] m_placeClips;

    [SerializeField]
    private AudioClip[] m_takeClips;

    private RandomizeListChoice<AudioClip[]> m_placeClipsRnd;
    private RandomizeListChoice<AudioClip[]> m_takeClipsRnd;

    public AudioClip PlaceClipRandom
    {
        get
        {
            int index = m_placeClipsRnd.GetRandomIndex(false);
            // A negative index from the picker yields no clip.
            return index < 0 ? null : m_placeClips[index];
        }
    }

    public AudioClip TakeClipRandom
    {
        get
        {
            int index = m_takeClipsRnd.GetRandomIndex(false);
            return index < 0 ? null : m_takeClips[index];
        }
    }

    public bool IsPicked
    {
        get;
        set; 
    }

    private void Awake()
    {
        // Built in Awake so the clip properties work as soon as other components' Start methods
        // run.
        m_placeClipsRnd = new RandomizeListChoice<AudioClip[]>(m_placeClips);
        m_takeClipsRnd = new RandomizeListChoice<AudioClip[]>(m_takeClips);
    }
}
