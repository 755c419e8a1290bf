namespace CommLibrary
{
    /// <summary>
    /// device info collection; nothing reads a member of it yet
    /// </summary>
    public class CDeviceInfo
    {
    }
}
