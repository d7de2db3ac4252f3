// Stand-in for UnityEngine.Resources, TextAsset and JsonUtility. Resources are plain files under src/Resources,
// copied beside the program: NAME.json, or NAME.txt, is a TextAsset; NAME.prefab.json describes a GameObject as
// { "name", "components": [type names], "children": [ ...the same... ] }.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Resources
    {
        static string PathOf(string name) { return Path.Combine(AppContext.BaseDirectory, "Resources", name); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            if (type == typeof(GameObject))
            {
                string file = PathOf(path + ".prefab.json");
                return File.Exists(file) ? Build(JsonDocument.Parse(File.ReadAllText(file)).RootElement, null) : null;
            }
            string text = new[] { ".json", ".txt" }.Select(e => PathOf(path + e)).FirstOrDefault(File.Exists);
            return text == null ? null : new TextAsset(File.ReadAllText(text)) { name = path };
        }

        // A loaded prefab is an asset: it is outside the scene until it is instantiated.
        static GameObject Build(JsonElement e, Transform parent)
        {
            var go = new GameObject(e.GetProperty("name").GetString());
            Engine.Unregister(go);
            if (parent != null) go.transform.SetParent(parent, false);
            if (e.TryGetProperty("components", out JsonElement components))
                foreach (JsonElement c in components.EnumerateArray())
                    go.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(c.GetString())).First(t => t != null));
            if (e.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement c in children.EnumerateArray()) Build(c, go.transform);
            return go;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true }); }
        public static string ToJson(object obj, bool prettyPrint = false) { return JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true, WriteIndented = prettyPrint }); }
    }
}
