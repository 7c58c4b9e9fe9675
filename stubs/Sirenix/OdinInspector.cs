// Stand-in for Sirenix Odin Inspector's attributes (Sirenix.OdinInspector): editor-only
// markers with the constructors the game calls; nothing reads them at run time.
using System;

namespace Sirenix.OdinInspector
{
    public enum ButtonSizes { Medium }
    public enum ButtonStyle { FoldoutButton }
    public enum InfoMessageType { Info, Warning }

    /// <summary>
    /// The constructors here store none of their arguments, whereas Odin's attributes keep them
    /// (button style and size, message, group name, label text) for the inspector to read.
    /// </summary>
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute() { }
        public ButtonAttribute(ButtonStyle parameterBtnStyle) { }
        public ButtonAttribute(ButtonSizes size, ButtonStyle parameterBtnStyle) { }
    }

    public class InfoBoxAttribute : Attribute
    {
        public InfoBoxAttribute(string message, InfoMessageType infoMessageType = InfoMessageType.Info) { }
    }

    public class FoldoutGroupAttribute : Attribute
    {
        public FoldoutGroupAttribute(string groupName, float order = 0f) { }
    }

    public class HorizontalGroupAttribute : Attribute
    {
        public HorizontalGroupAttribute(float width = 0f) { }
    }

    public class LabelTextAttribute : Attribute
    {
        public LabelTextAttribute(string text) { }
    }

    public class LabelWidthAttribute : Attribute
    {
        public LabelWidthAttribute(float width) { }
    }

    public class OnValueChangedAttribute : Attribute
    {
        public OnValueChangedAttribute(string methodName) { }
    }

    public class PropertyRangeAttribute : Attribute
    {
        public PropertyRangeAttribute(double min, double max) { }
    }

    public class HideLabelAttribute : Attribute { }
    public class ReadOnlyAttribute : Attribute { }
    public class ShowInInspectorAttribute : Attribute { }
    public class TableListAttribute : Attribute { }
    public class DisableInEditorModeAttribute : Attribute { }
}
