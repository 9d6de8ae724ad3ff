namespace UnityEditor.iOS.Xcode.Custom
{
    /// <summary>
    /// Each member names the base directory that a file path is relative to.
    /// </summary>
    public enum PBXSourceTree {
        Absolute, // as is
        Source, // relative to SRCROOT
        Group, // relative to parent
        Build, // relative to build products dir
        Developer, // relative to developer dir
        Sdk // relative to sdk dir
    }
}
