using System;

/// <summary>
/// Marks an instance field (any access level) to be filled with the parameter of this name.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class StateParameterAttribute : Attribute
{
    private string name;
    public StateParameterAttribute(string name)
    {
        this.name = name;
    }

    public string Name
    {
        get {
            return name;
        }
    }
}
