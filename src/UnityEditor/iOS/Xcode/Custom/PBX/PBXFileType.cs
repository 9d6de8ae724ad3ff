namespace UnityEditor.iOS.Xcode.Custom.PBX
{
    /// <summary>
    /// The build phase a file goes into, chosen by its extension. NotBuildable files go into none.
    /// </summary>
    internal enum PBXFileType {
        NotBuildable,   // not applicable for build phase
        Framework,      // e.g. .a .dylib .framework .so
        Source,         // e.g. .c .m .mm .cc .cpp .swift
        Resource,       // e.g. .nib .xib .png .jpg .bundle .xcassets
        CopyFile,       // e.g. .policy and others we don't recognize and can't be compiled
        ShellScript     // shell script
    }
}
