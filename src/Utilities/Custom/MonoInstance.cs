using UnityEngine;

namespace Utilities.Custom
{
    /// <summary>
    /// A behaviour that lives for the whole game, for plain classes that need to run coroutines.
    /// </summary>
    public class MonoInstance : MonoBehaviour
    {
        private static MonoInstance instance;

        public static MonoInstance Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("MonoInstance");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MonoInstance>();
                }
                return instance;
            }
        }
    }
}
