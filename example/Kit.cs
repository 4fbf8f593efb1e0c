// Scene-building helpers for the host: objects, components, and serialized fields set by reflection,
// as a scene file would set them.
using System;
using System.Reflection;
using BraraRel.Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Kit
{
    /// <summary>
    /// Blank placeholder art for every sprite the scenes need.
    /// </summary>
    public static readonly Sprite Blank = new Sprite();

    public static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(this GameObject go, params object[] fields) where T : Component
    {
        return go.AddComponent<T>().Set(fields);
    }

    /// <summary>
    /// Sets fields or properties by name, at any access level: Set("_gold", 5, "_text", text).
    /// </summary>
    public static T Set<T>(this T target, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
        {
            string name = (string)fields[i];
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo field = type.GetField(name, flags);
                if (field != null)
                {
                    field.SetValue(target, fields[i + 1]);
                    break;
                }
                PropertyInfo property = type.GetProperty(name, flags);
                if (property != null)
                {
                    property.SetValue(target, fields[i + 1]);
                    break;
                }
                if (type.BaseType == null)
                {
                    throw new MissingFieldException(target.GetType().Name, name);
                }
            }
        }
        return target;
    }

    /// <summary>
    /// An object with blank art, at a world position.
    /// </summary>
    public static GameObject Sprite(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        var go = Make(name, parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        go.Add<SpriteRenderer>("sprite", Blank);
        return go;
    }

    public static BoxCollider2D Box(this GameObject go, float width, float height, bool trigger = false)
    {
        return go.Add<BoxCollider2D>("size", new Vector2(width, height), "isTrigger", trigger);
    }

    /// <summary>
    /// A text label; with a key it is localized.
    /// </summary>
    public static Text Label(string name, GameObject parent, string text = "", string key = null)
    {
        var go = Make(name, parent);
        var label = go.Add<Text>("text", text);
        if (key != null)
        {
            go.Add<Localize>("localizationKey", key);
        }
        return label;
    }

    /// <summary>
    /// A UI button with a label child; onClick calls the handler, as wired in the scene.
    /// </summary>
    public static Button Button(string name, GameObject parent, UnityAction onClick, string text = "", string key = null)
    {
        var go = Make(name, parent);
        go.Add<Image>("sprite", Blank);
        var button = go.Add<Button>();
        Label("Text", go, text, key);
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }
}
