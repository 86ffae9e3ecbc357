using System.Reflection;
using UnityEngine;

/// <summary>
/// Placing helpers for game objects: world and local moves, scale, rotation in degrees.
/// </summary>
internal static class GameObjectUtils
{
    internal static void Move(this GameObject obj, float x, float y, float z = 0) => obj.transform.position = new Vector3(x, y, z);

    internal static void Move(this GameObject obj, Vector3 position) => obj.transform.position = position;

    internal static void MoveLocal(this GameObject obj, float x, float y, float z = 0) => obj.transform.localPosition = new Vector3(x, y, z);

    internal static void MoveLocal(this GameObject obj, Vector3 position) => obj.transform.localPosition = position;

    internal static void SetScale(this GameObject obj, float x, float y, float z = 1) => obj.transform.localScale = new Vector3(x, y, z);

    internal static void SetScale(this GameObject obj, Vector3 scale) => obj.transform.localScale = scale;

    internal static void SetScale(this Component component, float x, float y, float z = 1) => SetScale(component.gameObject, x, y, z);

    /// <summary>
    /// Sets the world rotation; one angle turns about z.
    /// </summary>
    internal static void SetRotation(this GameObject obj, float z) => SetRotation(obj, 0, 0, z);

    internal static void SetRotation(this GameObject obj, float x, float y, float z) => obj.transform.rotation = Quaternion.Euler(x, y, z);

    /// <summary>
    /// Adds a component that takes the template's settings.
    /// </summary>
    internal static T AddComponent<T>(GameObject obj, T template) where T : Component
    {
        T component = obj.AddComponent<T>();
        for (System.Type type = typeof(T); type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                field.SetValue(component, field.GetValue(template));
        }
        return component;
    }
}
