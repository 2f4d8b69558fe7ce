/*
 * Tags a class with one or more slot descriptions, each with a unit kind, key, name and kind set
 * in the constructor; only Required can be set through a named argument, and it defaults to false.
 */
namespace BRAVANIA.Plugin.SDK.Hardware;

using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
internal sealed class EqpSlotAttribute : Attribute
{
    public EqpSlotAttribute(string unitKind, string key, string name, string kind)
    {
        UnitKind = unitKind;
        Key = key;
        Name = name;
        Kind = kind;
    }

    public string UnitKind { get; }

    public string Key { get; }

    public string Name { get; }

    public string Kind { get; }

    public bool Required { get; set; }
}
