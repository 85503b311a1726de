// Stand-in for UnityEngine.AssetBundle (the engine can't be had here). A bundle is read in this
// stand-in's plain text form: one line an object, "#" lines are comments. A line is the object's path
// ("Root/Child"), then its components by type name; "field=path" after a component points that
// component's [SerializeField] field at the object of that path (or at its component of the field's
// type). The objects are assets: they don't wake or update until instantiated.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AssetBundle
    {
        private readonly List<GameObject> _assets = new List<GameObject>();

        public static AssetBundle LoadFromFile(string path)
        {
            var bundle = new AssetBundle();
            var objects = new Dictionary<string, GameObject>();
            var references = new List<(Component Component, string Field, string Path)>();

            foreach (string[] words in File.ReadLines(path).Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
            {
                if (words.Length == 0 || words[0].StartsWith("#"))
                {
                    continue;
                }

                int slash = words[0].LastIndexOf('/');
                var gameObject = new GameObject(words[0].Substring(slash + 1), inScene: false);
                objects[words[0]] = gameObject;

                if (slash < 0)
                {
                    bundle._assets.Add(gameObject);
                }
                else
                {
                    gameObject.transform.parent = objects[words[0].Substring(0, slash)].transform;
                }

                Component component = null;

                foreach (string word in words.Skip(1))
                {
                    string[] reference = word.Split('=');

                    if (reference.Length == 2)
                    {
                        references.Add((component, reference[0], reference[1]));
                    }
                    else
                    {
                        component = gameObject.AddComponent(FindComponentType(word));
                    }
                }
            }

            foreach ((Component component, string fieldName, string target) in references)
            {
                FieldInfo field = component.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                GameObject gameObject = objects[target];
                field.SetValue(component, field.FieldType == typeof(GameObject) ? gameObject : gameObject.GetComponent(field.FieldType));
            }

            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object => _assets.OfType<T>().FirstOrDefault(asset => asset.name == name);

        /// <summary>
        /// Looks in the assemblies built against this engine, as Unity knows only its own scripts.
        /// </summary>
        private static Type FindComponentType(string name)
        {
            Assembly engine = typeof(Component).Assembly;

            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => assembly == engine || assembly.GetReferencedAssemblies().Any(reference => reference.Name == engine.GetName().Name))
                .SelectMany(assembly => assembly.GetTypes())
                .First(type => type.Name == name && typeof(Component).IsAssignableFrom(type));
        }
    }
}
