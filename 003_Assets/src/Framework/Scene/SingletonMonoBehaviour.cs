using UnityEngine;

/// <summary>
/// One T for the whole game: Instance finds the T that is there or makes one. A second T that wakes up is a
/// duplicate: IsValid() is false for it and it destroys itself.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = (T)(MonoBehaviour)this;
        }

        if (IsValid())
        {
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public bool IsValid()
    {
        return instance == this;
    }
}
