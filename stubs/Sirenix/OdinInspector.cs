// Stand-in for Sirenix Odin Inspector's attributes (Sirenix.OdinInspector): editor-only
// markers that only keep their arguments; nothing reads them at run time.
using System;

namespace Sirenix.OdinInspector
{
    public enum ButtonSizes { Small, Medium, Large, Gigantic }
    public enum ButtonStyle { CompactBox, FoldoutButton, Box }
    public enum InfoMessageType { None, Info, Warning, Error }

    public class ButtonAttribute : Attribute
    {
        public ButtonSizes Size;
        public ButtonStyle Style;
        public ButtonAttribute() { }
        public ButtonAttribute(ButtonStyle parameterBtnStyle) { Style = parameterBtnStyle; }
        public ButtonAttribute(ButtonSizes size, ButtonStyle parameterBtnStyle) { Size = size; Style = parameterBtnStyle; }
    }

    public class InfoBoxAttribute : Attribute
    {
        public string Message;
        public InfoMessageType InfoMessageType;
        public InfoBoxAttribute(string message, InfoMessageType infoMessageType = InfoMessageType.Info)
        {
            Message = message;
            InfoMessageType = infoMessageType;
        }
    }

    public class FoldoutGroupAttribute : Attribute
    {
        public string GroupName;
        public float Order;
        public FoldoutGroupAttribute(string groupName, float order = 0f) { GroupName = groupName; Order = order; }
    }

    public class HorizontalGroupAttribute : Attribute
    {
        public float Width;
        public HorizontalGroupAttribute(float width = 0f) { Width = width; }
    }

    public class LabelTextAttribute : Attribute
    {
        public string Text;
        public LabelTextAttribute(string text) { Text = text; }
    }

    public class LabelWidthAttribute : Attribute
    {
        public float Width;
        public LabelWidthAttribute(float width) { Width = width; }
    }

    public class OnValueChangedAttribute : Attribute
    {
        public string MethodName;
        public OnValueChangedAttribute(string methodName) { MethodName = methodName; }
    }

    public class PropertyRangeAttribute : Attribute
    {
        public double Min, Max;
        public PropertyRangeAttribute(double min, double max) { Min = min; Max = max; }
    }

    public class HideLabelAttribute : Attribute { }
    public class ReadOnlyAttribute : Attribute { }
    public class ShowInInspectorAttribute : Attribute { }
    public class TableListAttribute : Attribute { }
    public class DisableInEditorModeAttribute : Attribute { }
}
