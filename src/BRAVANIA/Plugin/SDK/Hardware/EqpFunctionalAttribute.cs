/*
 * Tags a class with one or more functional entries, each identified by unit kind, key and kind
 * strings; Name defaults to empty and Required to false unless named arguments set them.
 */
namespace BRAVANIA.Plugin.SDK.Hardware;

using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
internal sealed class EqpFunctionalAttribute : Attribute
{
    public EqpFunctionalAttribute(string unitKind, string key, string kind)
    {
        UnitKind = unitKind;
        Key = key;
        Kind = kind;
    }

    public string UnitKind { get; }

    public string Key { get; }

    public string Kind { get; }

    public string Name { get; set; } = "";

    public bool Required { get; set; }
}
