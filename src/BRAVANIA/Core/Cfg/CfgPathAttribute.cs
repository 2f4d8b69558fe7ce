namespace BRAVANIA.Core.Cfg;

/// <summary>
/// The configuration section an options class is bound to.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class CfgPathAttribute : Attribute
{
    public CfgPathAttribute(string path)
    {
        Path = path;
    }

    public string Path { get; }
}
