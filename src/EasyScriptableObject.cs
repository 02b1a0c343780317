using UnityEngine;

/// <summary>
/// Base of the asset classes, each typed by its own class.
/// </summary>
public class EasyScriptableObject<T> : ScriptableObject
{
}
