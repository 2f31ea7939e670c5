// Stand-in for Unity's UnityEngine.AssetBundle (engine not available here). Bundles hold art (3D scenes
// and models) that is not rebuilt here: any non-empty file is a bundle. A bundle whose file is a layout
// (first line "# asset bundle ...") holds the placeholder models that layout describes: LoadAsset(name)
// gives its root object `name` (the objects and components the code looks up, no art); other bundles
// hold no loadable asset.
using System;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        string[] layout;

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null || binary.Length == 0) return null;
            var bundle = new AssetBundle();
            string text = Encoding.UTF8.GetString(binary);
            if (text.StartsWith("# asset bundle")) bundle.layout = text.Split('\n');
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => new AssetBundleCreateRequest(LoadFromMemory(binary));

        public Object LoadAsset(string name) => layout == null ? null : Layout.LoadPrefab(Array.ConvertAll(layout, l => l.TrimEnd('\r')), this.name, name);

        public void Unload(bool unloadAllLoadedObjects) => DestroyImmediate(this);
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; }
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; SetDone(); }
    }
}
