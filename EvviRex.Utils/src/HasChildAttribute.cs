namespace EvviRex.Utils;

/// <summary>
/// We call attribute to set whether a task exists before a certain instruction.
/// </summary>
[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
public class HasChildAttribute : Attribute
{
    /// <summary>
    /// The flag is fixed at construction; HasChild has no setter.
    /// </summary>
    public HasChildAttribute(bool hasChild) =>
        this.HasChild = hasChild;

	public bool HasChild { get; }
}
