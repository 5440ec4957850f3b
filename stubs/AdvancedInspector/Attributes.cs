// Stand-in for the Advanced Inspector asset's attributes (editor-only inspector hints: they carry
// their values and change nothing at run time).
using System;

namespace AdvancedInspector
{
    /// <summary>How deep in the inspector's levels a member is shown.</summary>
    public enum InspectorLevel
    {
        Basic,
        Advanced,
        Debug
    }

    public enum HelpType
    {
        None,
        Info,
        Warning,
        Error
    }

    /// <summary>Marks a class as drawn by Advanced Inspector.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
    public class AdvancedInspectorAttribute : Attribute
    {
        public bool InspectDefaultItems { get; set; }
        public bool ShowScript { get; set; } = true;
        public bool useGeneratedEditor { get; set; } = true;
        public bool useGeneratedGroupEditor { get; set; } = true;

        public AdvancedInspectorAttribute() { }
        public AdvancedInspectorAttribute(bool _inspectDefaultItems) { InspectDefaultItems = _inspectDefaultItems; }
        public AdvancedInspectorAttribute(bool _inspectDefaultItems, bool _showScript) { InspectDefaultItems = _inspectDefaultItems; ShowScript = _showScript; }
    }

    /// <summary>Shows a member; MethodName names a bool member that decides whether it is shown.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class InspectAttribute : Attribute
    {
        public InspectorLevel Level { get; set; }
        public int Priority { get; set; }
        public string MethodName { get; set; }

        public InspectAttribute() { }
        public InspectAttribute(int _priority) { Priority = _priority; }
        public InspectAttribute(string _methodName) { MethodName = _methodName; }
        public InspectAttribute(string _methodName, int _priority) { MethodName = _methodName; Priority = _priority; }
        public InspectAttribute(InspectorLevel _level) { Level = _level; }
        public InspectAttribute(InspectorLevel _level, int _priority) { Level = _level; Priority = _priority; }
    }

    /// <summary>The label and tooltip a member is shown with.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class DescriptorAttribute : Attribute
    {
        public string Name { get; set; }
        public string Description { get; set; }

        public DescriptorAttribute(string _name) { Name = _name; }
        public DescriptorAttribute(string _name, string _description) { Name = _name; Description = _description; }
    }

    /// <summary>Draws the members of a field in place of the field itself.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DisplayAsParentAttribute : Attribute { }

    /// <summary>An object field that only takes assets (prefabs), not objects of the scene.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DontAllowSceneObjectAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class ReadOnlyAttribute : Attribute { }

    /// <summary>Whether a member (or the members of a class) can be folded out.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ExpandableAttribute : Attribute
    {
        public bool Expandable { get; set; } = true;

        public ExpandableAttribute() { }
        public ExpandableAttribute(bool _expandable) { Expandable = _expandable; }
    }

    /// <summary>Empty space drawn before and after a member.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class SpacingAttribute : Attribute
    {
        public int Before { get; set; }
        public int After { get; set; }

        public SpacingAttribute(int _before, int _after) { Before = _before; After = _after; }
    }

    /// <summary>Draws an enum field; Masked draws it as a set of flags.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class EnumAttribute : Attribute
    {
        public bool Masked { get; set; }

        public EnumAttribute(bool _masked) { Masked = _masked; }
    }

    /// <summary>A help box shown with a member.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class HelpAttribute : Attribute
    {
        public HelpType Type { get; set; }
        public string Message { get; set; }

        public HelpAttribute(HelpType _type, string _message) { Type = _type; Message = _message; }
    }
}
