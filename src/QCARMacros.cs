/// <summary>
/// Used as the library name for native QCAR calls; it must match the name of the native plugin.
/// </summary>
internal struct QCARMacros
{
    // The location of the QCARWrapper dll.
    public const string PLATFORM_DLL = "QCARWrapper";
}
