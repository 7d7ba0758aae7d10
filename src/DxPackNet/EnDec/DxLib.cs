using System;


/// <summary>
/// Kelas base untuk context codec
/// </summary>
internal class NativeResource : IDisposable
{
    /// <summary>
    /// Handle context native
    /// </summary>
    internal IntPtr Handle;
    
    /// <summary>
    /// Release resource
    /// </summary>
    public void Dispose()
    {
        CodecApi.Close.Invoke(Handle);
    }
}
