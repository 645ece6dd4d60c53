using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>Sets a serialized private field, as the editor's inspector does.</summary>
    public static class Field
    {
        public static void Set(object target, string name, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
            }
            throw new ArgumentException(target.GetType().Name + " has no field " + name);
        }
    }

    /// <summary>
    /// Small helpers for building object trees the way the editor would: objects by path, their
    /// components, and buttons wired to a method.
    /// </summary>
    public static class Build
    {
        /// <summary>A world object at the path under the parent; missing steps of the path are made.</summary>
        public static GameObject Obj(Transform parent, string path, params Type[] components)
        {
            return Make(parent, path, false, components);
        }

        /// <summary>A UI object (with a RectTransform) at the path under the parent.</summary>
        public static GameObject Ui(Transform parent, string path, params Type[] components)
        {
            return Make(parent, path, true, components);
        }

        static GameObject Make(Transform parent, string path, bool ui, Type[] components)
        {
            Transform at = parent;
            GameObject go = null;
            foreach (var part in path.Split('/'))
            {
                Transform next = at == null ? null : at.Find(part);
                if (next == null)
                {
                    go = ui ? new GameObject(part, typeof(RectTransform)) : new GameObject(part);
                    if (at != null) go.transform.SetParent(at, false);
                    next = go.transform;
                }
                at = next;
            }
            go = at.gameObject;
            foreach (var t in components)
            {
                if (go.GetComponent(t) == null) go.AddComponent(t);
            }
            return go;
        }

        public static TextMeshProUGUI Text(Transform parent, string path, string text = "")
        {
            var t = Ui(parent, path, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            t.text = text;
            return t;
        }

        /// <summary>A button wired, as in the editor, to a method of a component.</summary>
        public static GameObject Button(Transform parent, string path, Component target, string method, string argument = null)
        {
            var go = Ui(parent, path, typeof(Image), typeof(Button));
            if (target != null) go.GetComponent<Button>().onClick.AddPersistentListener(target, method, argument);
            return go;
        }

        /// <summary>Where the element takes taps on the screen, in pixels from the bottom left.</summary>
        public static void Place(GameObject go, float x, float y, float width, float height)
        {
            ((RectTransform)go.transform).screenRect = new Rect(x, y, width, height);
        }

        public static ParticleSystem Particles(Transform parent, string path, bool loop = false)
        {
            var ps = Obj(parent, path, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            ps.loop = loop;
            return ps;
        }

        /// <summary>A progress bar with its bar image and its text, as SimpleProgressBar.Reset finds them.</summary>
        public static GameObject ProgressBar(Transform parent, string path)
        {
            var go = Ui(parent, path);
            Ui(go.transform, "bar", typeof(Image));
            Text(go.transform, "text");
            go.AddComponent<GameFramework.SimpleProgressBar>();
            return go;
        }

        /// <summary>Objects saved inactive in the scene; they are switched off after the Reset hooks.</summary>
        public static readonly List<GameObject> StartInactive = new List<GameObject>();

        /// <summary>A menu screen: its Menu class with the Animator and CanvasGroup that Menu drives.</summary>
        public static GameObject Menu(Transform parent, string name, Type menuType)
        {
            var go = Ui(parent, name, menuType, typeof(Animator), typeof(CanvasGroup));
            StartInactive.Add(go);
            return go;
        }

        public static GameObject Inactive(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        public static Sprite Sprite(string name)
        {
            return new Sprite { name = name };
        }

        public static Material Material(string name)
        {
            return new Material { name = name };
        }

        public static AnimationCurve Linear()
        {
            return AnimationCurve.Linear(0, 0, 1, 1);
        }

        /// <summary>Calls the editor's Reset hook on every component of the tree, children first.</summary>
        public static void ResetAll(GameObject root)
        {
            foreach (Transform child in root.transform) ResetAll(child.gameObject);
            foreach (var c in root.GetComponents<Component>()) Engine.CallReset(c);
        }

        public static void SetClip(GameObject go, string clip, float length)
        {
            go.GetComponent<Animation>().clipLengths.Add(new Animation.ClipLength { name = clip, length = length });
        }
    }
}
