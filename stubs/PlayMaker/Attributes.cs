// Stand-in for PlayMaker's action attributes (category, tooltip, required field, UI hint).
using System;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// PlayMaker defines many more categories; only these are here.
    /// </summary>
    public enum ActionCategory
    {
        Animator,
        ScriptControl,
        Role
    }

    public enum UIHint
    {
        /// <summary>
        /// Likewise, PlayMaker has many more hints than Variable.
        /// </summary>
        Variable
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(ActionCategory category)
        {
            Category = category;
        }

        public ActionCategory Category { get; }
    }

    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RequiredFieldAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UIHintAttribute : Attribute
    {
        public UIHintAttribute(UIHint hint)
        {
            Hint = hint;
        }

        public UIHint Hint { get; }
    }
}
