/// <summary>
/// Why the last backend request failed. App42 never sets it, so it reads the first value; with no
/// backend in this build that is NetworkUnreacheable.
/// </summary>
public enum App42OperationCode
{
    NetworkUnreacheable,
    RedSemaphore,
    App42Exception,
    InfiniteOperation,
}
