// Stand-in for the AssetBundleManager sample: keeps the source URL; there are no bundles to load, so Initialize gives nothing to wait on.
using System.Collections;

namespace AssetBundles
{
    public static class AssetBundleManager
    {
        public static string SourceAssetBundleURL { get; private set; }

        public static void SetSourceAssetBundleURL(string absolutePath)
        {
            SourceAssetBundleURL = absolutePath;
        }

        public static IEnumerator Initialize()
        {
            return null;
        }
    }
}
