using System.Runtime.InteropServices;

namespace CommLibrary
{
    /// <summary>
    /// a device message: preWph the step, preWpl its number
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public int preWph;
        public int preWpl;
    }
}
