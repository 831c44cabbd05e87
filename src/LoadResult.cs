/// <summary>
/// A loaded value; success is false when the key is missing or unparsable.
/// </summary>
public struct LoadResult<T>
{
    public bool success;
    public T value;
}
