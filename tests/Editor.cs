using System.Reflection;

// What the Unity editor does when a flag is ticked in the inspector: it calls the object's OnValidate.
static class Editor
{
    public static void Validate(object o) => o.GetType().GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
}
