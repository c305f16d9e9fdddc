using System;
using System.ComponentModel;

namespace Quirco.Common.DeviceIntergration
{
    public static class ReflectionHelper
    {
        /// <summary>
        /// The [Description] text of an enum value; a value the enum does not declare gives its number.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null
                ? null
                : (DescriptionAttribute) Attribute.GetCustomAttribute(field, typeof (DescriptionAttribute));
            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}
