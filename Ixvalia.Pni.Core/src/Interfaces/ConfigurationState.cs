namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    ///     Internal Operations State
    /// </summary>
    public enum ConfigurationState
    {
        ExecutingWithNonDefault,
        ExecutingWithNextPriorityOperation
    }
}
