/*
 * Gives any enum value a display text: the DescriptionAttribute text on its field when present,
 * otherwise the value's name.
 */
using System;
using System.Reflection;

namespace SharkGUI
{
    public static class EnumExtensions
{
    public static string Description(this Enum value)
    {
        var enumType = value.GetType();
        FieldInfo field = enumType.GetField(value.ToString());
        object[] attrs = field.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
        if (attrs.Length > 0)
            return ((System.ComponentModel.DescriptionAttribute)attrs[0]).Description;
        else
            return value.ToString();
    }
}
}
