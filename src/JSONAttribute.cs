using System;

/// <summary>
/// Marks a public field or property that JSONMapper copies to and from JSON.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class JSONAttribute : Attribute {
}
