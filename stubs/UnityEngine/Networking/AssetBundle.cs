// Stand-in for Unity's UnityEngine.AssetBundle (engine not available here). Bundles hold art (3D scenes
// and models) that is not rebuilt here: any non-empty file is a bundle, and it holds no loadable asset.
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromMemory(byte[] binary) => binary == null || binary.Length == 0 ? null : new AssetBundle();

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => new AssetBundleCreateRequest(LoadFromMemory(binary));

        public Object LoadAsset(string name) => null;

        public void Unload(bool unloadAllLoadedObjects) => DestroyImmediate(this);
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; }
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; SetDone(); }
    }
}
