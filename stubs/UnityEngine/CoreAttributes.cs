// Stand-in for the engine's attributes (UnityEngine) that the game's classes carry. Only
// SerializeField and RequireComponent change what the stand-in does; the rest are markers.
using System;

namespace UnityEngine
{
    /// <summary>A private field the serializer keeps (JsonUtility, Instantiate, serializer defaults).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    /// <summary>AddComponent adds the required component first when it is missing.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type requiredType;
        public RequireComponent(Type requiredType) { this.requiredType = requiredType; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }
}
