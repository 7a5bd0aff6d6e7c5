using System;
using System.Runtime.InteropServices;

/// <summary>
/// Assembly attribute for setting the assembly's patch level.
/// </summary>
[ComVisible(true)]
[AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
// ReSharper disable once InconsistentNaming
public sealed class AssemblyPatchLevelAttribute : Attribute
{
    /// <summary>
    /// The patch level is stored as given, without validation; null or empty is accepted.
    /// </summary>
    public AssemblyPatchLevelAttribute(string patchLevel)
    {
        PatchLevel = patchLevel;
    }

    public string PatchLevel { get; }
}
