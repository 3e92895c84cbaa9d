// Stand-in for the Unity engine (not rebuilt): scenes are not written; the host registers what a path builds.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement {
  public enum LoadSceneMode { Single, Additive }

  public class Scene {
    public readonly string path;
    internal readonly List<GameObject> roots = new List<GameObject>();
    internal Scene(string path) { this.path = path; }
    public string name => System.IO.Path.GetFileNameWithoutExtension(path);
    public GameObject[] GetRootGameObjects() => roots.Where(go => go).ToArray();
  }

  public class AsyncOperation : YieldInstruction { }

  public static class SceneManager {
    internal static readonly List<Scene> loaded = new List<Scene> { new Scene("Assets/Scenes/Main.unity") };

    public static int sceneCount => loaded.Count;

    /// <summary>
    /// A path that is not loaded gives a new Scene carrying that path in this stub, unlike Unity,
    /// which returns an invalid scene.
    /// </summary>
    public static Scene GetSceneByPath(string path) =>
      loaded.FirstOrDefault(s => s.path == path) ?? new Scene(path);

    public static Scene GetSceneAt(int index) => loaded[index];

    /** Builds the scene next frame, as Unity does. */
    public static void LoadScene(string pathOrName, LoadSceneMode mode = LoadSceneMode.Single) {
      if (mode == LoadSceneMode.Single)
        foreach (var s in loaded.ToArray()) UnloadSceneAsync(s.path);
      var scene = new Scene(pathOrName);
      loaded.Add(scene);
      StandIn.everyFrame.Add(() => {
        StandIn.created = new List<GameObject>();
        try {
          if (StandIn.sceneBuilders.TryGetValue(pathOrName, out var build)) build();
          scene.roots.AddRange(StandIn.created.Where(go => go.transform.parent == null));
        }
        finally { StandIn.created = null; }
        return false;
      });
    }

    public static AsyncOperation UnloadSceneAsync(string path) {
      var scene = loaded.FirstOrDefault(s => s.path == path || s.name == path);
      if (scene != null) {
        // The scene leaves the loaded list at once here, unlike Unity, where UnloadSceneAsync
        // finishes over later frames.
        loaded.Remove(scene);
        foreach (var go in scene.GetRootGameObjects()) Object.Destroy(go);
      }
      return new AsyncOperation();
    }
  }
}
