// Stand-in for UnityEngine.SceneManagement: scenes come from the host's SceneSpec list; a load happens at the end of the frame.
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly Runtime.SceneData m_Data;
        internal Scene(Runtime.SceneData data) { m_Data = data; }
        public string name => m_Data?.Name;
        public int buildIndex => m_Data?.BuildIndex ?? -1;
        public bool isLoaded => m_Data != null && m_Data.Loaded;
        public int handle => m_Data?.Handle ?? 0;
        public bool IsValid() => m_Data != null;
        public static bool operator ==(Scene a, Scene b) => a.m_Data == b.m_Data;
        public static bool operator !=(Scene a, Scene b) => a.m_Data != b.m_Data;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(Runtime.Active);
        /// <summary>
        /// Unlike Unity, neither overload takes a LoadSceneMode, so an additive load cannot be
        /// requested; each request goes to the same Runtime.RequestLoad.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => Load(Runtime.Specs.FirstOrDefault(s => s.BuildIndex == sceneBuildIndex), sceneBuildIndex.ToString());
        public static void LoadScene(string sceneName)
        {
            var n = sceneName.Substring(sceneName.LastIndexOf('/') + 1);
            if (n.EndsWith(".unity")) n = n.Substring(0, n.Length - 6);
            Load(Runtime.Specs.FirstOrDefault(s => s.Name == n), sceneName);
        }
        static void Load(SceneSpec spec, string what)
        {
            if (spec == null) { Debug.LogError($"Scene '{what}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded."); return; }
            Runtime.RequestLoad(spec);
        }
    }
}
