// Stand-in for the Unity engine, written for this project: not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static List<(string name, Action layOut)> scenes = new();
        private static Scene active;

        // The host registers the build's scenes in order.
        public static void AddScene(string name, Action layOut) => scenes.Add((name, layOut));

        public static void LoadScene(string sceneName) => LoadScene(scenes.FindIndex(s => s.name == sceneName));

        public static void LoadScene(int sceneBuildIndex)
        {
            var scene = scenes[sceneBuildIndex];
            // The old objects go and the new scene is built at once, whereas Unity finishes
            // LoadScene in the next frame.
            foreach (var root in Transform.roots.ToArray())
            {
                if (!root.gameObject.kept)
                {
                    Object.Destroy(root.gameObject);
                }
            }
            active.name = scene.name;
            scene.layOut();
        }

        public static Scene GetActiveScene() => active;
    }
}
