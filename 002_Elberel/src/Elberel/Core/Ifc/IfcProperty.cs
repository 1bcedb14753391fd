using System.Collections.Generic;

namespace ElbeRel.Core.Ifc;

/// <summary>One IFC property value.</summary>
public sealed class IfcProperty
{
    public string? Name;
    public string? IfcType;     // IfcReal, IfcLabel, ...
    public double? Number;      // set for IfcReal/IfcInteger/...
    public string? Text;        // set for IfcLabel/IfcText
}

/// <summary>One IfcPropertySet with its properties.</summary>
public sealed class IfcPset
{
    public string? Name;
    public List<IfcProperty> Properties = new();
}
