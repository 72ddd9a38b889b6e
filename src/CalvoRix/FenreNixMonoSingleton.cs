/*
 * Keeps one shared instance of the component type T per process. Because static fields belong to
 * each closed generic type, every T has its own instance and quit flag. Instance finds an existing
 * T in the scene or builds one on a new GameObject. Awake keeps the first copy alive across scene
 * loads and destroys later duplicates. Once the kept copy is destroyed, Instance returns null from
 * then on.
 */
using UnityEngine;

namespace CalvoRix
{
    public class FenreNixMonoSingleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;
        public static T Instance
        {
            get
            {
                // After the instance is destroyed, Instance returns null so no new object is
                // created during shutdown.
                if (m_IsQuit)
                {
                    return null;
                }
                
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        var _singleton = new GameObject($"FenreNixSingleton_{typeof(T).Name}");
                        // AddComponent runs Awake before this assignment, so Awake already stores
                        // the instance and calls DontDestroyOnLoad.
                        _instance = _singleton.AddComponent<T>();
                    }
                }
                return _instance;
            }
        }

        private static bool m_IsQuit = false;

        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this as T;
                DontDestroyOnLoad(transform.gameObject);
            }
            else
            {
                if (this != _instance)
                {
                    Destroy(gameObject);
                }
            }
        }

        protected virtual void OnDestroy()
        {
            if (this == _instance)
            {
                // Nothing clears this flag, so for this T it stays set for the rest of the
                // process.
                m_IsQuit = true;
            }
        }
    }
}
