using System.Runtime.InteropServices;

/// <summary>
/// Opsi untuk membuka encoder
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal sealed class EncodeOptions
{
    /// <summary>
    /// Lebar image
    /// </summary>
    public int Width;

    /// <summary>
    /// Kedalaman warna
    /// </summary>
    public short Depth;

    /// <summary>
    /// Kualitas
    /// </summary>
    public int Quality;

    /// <summary>
    /// Initialize
    /// </summary>
    public EncodeOptions()
    {
    }
}
