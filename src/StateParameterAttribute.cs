using System;

/// <summary>
/// Marks a public field to be filled with the parameter of this name.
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
