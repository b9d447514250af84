// The start's helpers for building scene objects (the part a scene file plays in Unity).
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class SceneUtil
{
    const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static GameObject Make(string name, GameObject parent = null, string tag = null, bool active = true)
    {
        var go = new GameObject(name);
        // With false the new object keeps default local position, rotation and scale under the
        // parent.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        // Unity throws for a tag that is not defined in the project.
        if (tag != null) go.tag = tag;
        if (!active) go.SetActive(false);
        return go;
    }

    public static T Add<T>(GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }

    public static T Add<T>(string name, GameObject parent = null, string tag = null) where T : Component
    {
        return Make(name, parent, tag).AddComponent<T>();
    }

    // Sets a public or private field (or property) by name, searching base classes; throws when missing.
    public static void Set(object target, string field, object value)
    {
        // Walks from the runtime type up through the base classes with DeclaredOnly, so a base
        // class's private members are found. At each level a field wins over a property of the
        // same name, and a property without a setter is passed over.
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, Inst | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, Fit(value, f.FieldType)); return; }
            var p = t.GetProperty(field, Inst | BindingFlags.DeclaredOnly);
            if (p != null && p.CanWrite) { p.SetValue(target, Fit(value, p.PropertyType)); return; }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    static object Fit(object value, Type type)
    {
        if (value == null || type.IsInstanceOfType(value)) return value;
        // Strings are parsed as member names. Other values are taken as the underlying number, so
        // 2 gives the member whose value is 2.
        if (type.IsEnum) return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
        // Uses the invariant culture, so "1.5" becomes 1.5f for a float field on any locale, and
        // an int 3 becomes 3f.
        if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        // Rebuilt element by element, so object[] {1, 2} becomes float[] {1f, 2f} for a float[]
        // field.
        if (type.IsArray && value is Array a)
        {
            var r = Array.CreateInstance(type.GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++) r.SetValue(Fit(a.GetValue(i), type.GetElementType()), i);
            return r;
        }
        return value;
    }

    /// <summary>
    /// All w * h pixels get one colour, white or fully transparent. Apply uploads them, and the
    /// sprite spans the whole texture with a centre pivot.
    /// </summary>
    public static Sprite Blank(int w, int h, bool opaque = true)
    {
        var tex = new Texture2D(w, h);
        var px = new Color[w * h];
        var c = opaque ? Color.white : new Color(1, 1, 1, 0);
        for (int i = 0; i < px.Length; i++) px[i] = c;
        tex.SetPixels(px);
        tex.Apply();
        return Sprite.Create(tex, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
    }

    // Fills the component's unassigned serialized Text/Image/Button/InputField/GameObject fields
    // with new child objects named after the field (what a designer would have dragged in).
    public static void FillUi(Component c)
    {
        for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (var f in t.GetFields(Inst | BindingFlags.DeclaredOnly))
            {
                // Unity's serialization rule: public or SerializeField, and not NonSerialized.
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsDefined(typeof(NonSerializedAttribute), true)) continue;
                var ft = f.FieldType;
                if (ft != typeof(Text) && ft != typeof(Image) && ft != typeof(Button) && ft != typeof(InputField)
                    && ft != typeof(GameObject)) continue;
                // Unity's overloaded != makes a destroyed object count as unassigned too, so it
                // also gets a fresh child.
                var cur = f.GetValue(c) as UnityEngine.Object;
                if (cur != null) continue;
                var go = Make(f.Name, c.gameObject);
                object v = go;
                // A Button child also gets an Image, and a GameObject field receives the bare
                // child.
                if (ft == typeof(Text)) v = go.AddComponent<Text>();
                else if (ft == typeof(Image)) v = go.AddComponent<Image>();
                else if (ft == typeof(Button)) { go.AddComponent<Image>(); v = go.AddComponent<Button>(); }
                else if (ft == typeof(InputField)) v = go.AddComponent<InputField>();
                f.SetValue(c, v);
            }
        }
    }
}
