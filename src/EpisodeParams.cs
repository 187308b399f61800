/*
 * Inspector-set data for one episode: text ids for its name and short description, a selection
 * sprite and its map scene.
 */
using UnityEngine;

public class EpisodeParams : MonoBehaviour
{
    [SerializeField] private string m_nameTextId = null;
    [SerializeField] private string m_shortDescriptionTextId = null;
    [SerializeField] private Sprite m_selectionSprite = null;
    [SceneSelection(".*/Scenes/.*")] [SerializeField] private string m_mapSceneName = null;

    public string NameTextId
    {
        get 
        { 
            return this.m_nameTextId; 
        }
    }

    public string ShortDescriptionTextId
    {
        get 
        { 
            return this.m_shortDescriptionTextId; 
        }
    }

    public Sprite SelectionSprite
    {
        get 
        { 
            return this.m_selectionSprite; 
        }
    }

    public string MapSceneName
    {
        get
        {
            // Strips folder and extension from the stored scene path, e.g.
            // "Assets/Scenes/Map.unity" gives "Map".
            return System.IO.Path.GetFileNameWithoutExtension(m_mapSceneName); 
        }
    }

    public string EnglishName { get; private set; }

    void Start()
    {
        // Filled in Start, so it stays null until this component has started.
        EnglishName = TextUtils.LocalizationManager.Instance.GetString(NameTextId, "en").stringValue;
    }
}
