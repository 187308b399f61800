/*
 * On start, takes the avatar name from the game manager if one exists, otherwise from
 * defaultAvatarName. It then instantiates every prefab whose name matches exactly as a child at
 * local position (0, 0, -1).
 */
using UnityEngine;

public class M3AvatarLoader : MonoBehaviour
{
    public string defaultAvatarName;

    [SerializeField]
    protected GameObject[] avatarPrefabs;

    void Start()
    {
        string avatarName = string.Empty;
        if (GameManager.IsInstantiated)
        {
            avatarName = GameManager.Instance.GetAvatarName();
        }
        else
        {
            avatarName = defaultAvatarName;
        }
        foreach (var item in avatarPrefabs)
        {
            if (item.name.Equals(avatarName))
            {
                GameObject avatarItem = Instantiate(item);
                avatarItem.transform.parent = gameObject.transform;
                avatarItem.transform.localPosition = new Vector3(0, 0, -1);
            }
        }
    }
}
