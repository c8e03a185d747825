namespace Ixrono.MvvmcrossEx.Interfaces
{
    /// <summary>
    /// An object stored in numbered batch files; Index is its position in the whole list.
    /// </summary>
    public interface IBatchIndex
    {
        int Index { get; }
    }
}
