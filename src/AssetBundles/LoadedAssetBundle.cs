using UnityEngine;

namespace AssetBundles
{
    // Loaded assetBundle contains the references count which can be used to
    // unload dependent assetBundles automatically.
    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;
        public int m_ReferencedCount;

        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
            // Starts at one, counting the load that created this entry.
            m_ReferencedCount = 1;
        }
    }
}
