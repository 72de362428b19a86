using System;

namespace ElleLia.Helpers
{
    /// <summary>
    /// The group a quest node is listed under in the quest editor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NodeGroupAttribute : Attribute
    {
        public string Group { get; }

        public NodeGroupAttribute(string p_group)
        {
            Group = p_group;
        }
    }
}
