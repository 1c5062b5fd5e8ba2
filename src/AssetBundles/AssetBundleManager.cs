using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    /// <summary>
    /// Where the asset bundles come from, and the scenes loaded from them. bundleChip lists the
    /// chip sprites once the chip bundle is loaded; until then it is null.
    /// </summary>
    public class AssetBundleManager
    {
        private static AssetBundleManager instance = new AssetBundleManager();
        private static string sourceUrl;

        public static AssetBundleManager Instance
        {
            get { return instance; }
        }

        public List<string> bundleChip;

        public static void SetSourceAssetBundleURL(string url)
        {
            sourceUrl = url;
        }

        /// <summary>
        /// Reads the bundle manifest; with no bundles to fetch there is none to wait for.
        /// </summary>
        public static AssetBundleLoadOperation Initialize()
        {
            return null;
        }

        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
        {
            return new LevelOperation(SceneManager.LoadSceneAsync(levelName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single));
        }

        private class LevelOperation : AssetBundleLoadOperation
        {
            private readonly AsyncOperation operation;

            public LevelOperation(AsyncOperation operation)
            {
                this.operation = operation;
            }

            public override bool IsDone()
            {
                return operation == null || operation.isDone;
            }
        }
    }
}
