internal static partial class StringTable
{
    /// <summary>
    /// What kind of method first touched StringTable; the static constructor records it.
    /// </summary>
    [System.Flags]
    private enum RuntimeFlags
    {
        OwnCaller = 1,
        ForeignCaller = 2,
        NoCaller = 4,
        ReflectionCaller = 8
    }
}
