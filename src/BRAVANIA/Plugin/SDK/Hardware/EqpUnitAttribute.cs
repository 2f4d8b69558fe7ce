/*
 * Tags a class with a unit kind and display name. Icon and Order are optional named arguments with
 * defaults "Box" and 100, and because Inherited is false, subclasses do not carry the tag.
 */
namespace BRAVANIA.Plugin.SDK.Hardware;

using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
internal sealed class EqpUnitAttribute : Attribute
{
    public EqpUnitAttribute(string kind, string displayName)
    {
        Kind = kind;
        DisplayName = displayName;
    }

    public string Kind { get; }

    public string DisplayName { get; }

    public string Icon { get; set; } = "Box";

    public int Order { get; set; } = 100;
}
