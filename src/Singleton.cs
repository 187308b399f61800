using UnityEngine;

/// <summary>
/// Decides where a Singleton's instance comes from when none exists yet.
/// </summary>
public interface ISingletonPolicy
{
    T CreateInstance<T>() where T : MonoBehaviour;
}

/// <summary>
/// Creates the missing instance on a new GameObject that survives scene loads.
/// </summary>
public class SingletoPolicyCreate : ISingletonPolicy
{
    public T CreateInstance<T>() where T : MonoBehaviour
    {
        var go = new GameObject(typeof(T).Name);
        Object.DontDestroyOnLoad(go);
        return go.AddComponent<T>();
    }
}

/// <summary>
/// A MonoBehaviour singleton: Instance is the one T in the world, or one the policy provides.
/// </summary>
public abstract class Singleton<T, TPolicy> : MonoBehaviour
    where T : MonoBehaviour
    where TPolicy : ISingletonPolicy, new()
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<T>();
                if (s_instance == null)
                {
                    s_instance = new TPolicy().CreateInstance<T>();
                }
            }
            return s_instance;
        }
    }
}

/// <summary>
/// A MonoBehaviour singleton that registers itself when it wakes.
/// </summary>
public abstract class SingletonSimple<T> : MonoBehaviour where T : SingletonSimple<T>
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        Instance = (T)this;
    }
}
