/// <summary>
/// A lock whose Unlock only defers to the base SSLock behavior.
/// </summary>
public class SSCustomLock : SSLock
{
    public override void Unlock()
    {
        base.Unlock();
    }
}
