using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T mInstance;

    public static T Instance
    {
        get
        {
            return mInstance;
        }
    }

    // Awake is left to the subclass; the first instance takes the slot and lives across scene loads.
    private void OnEnable()
    {
        if (mInstance == null)
        {
            mInstance = this as T;
            DontDestroyOnLoad(gameObject);
        }
    }
}
