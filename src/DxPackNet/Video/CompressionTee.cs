using System;
using System.Runtime.InteropServices;
using DxPackNet.Video;


/// <summary>
/// Kelas TeeSink
/// </summary>
internal sealed class TeeSink : FilterNodeBase, IFilterNode, IDisposable
{
    private SmartTee m_SmartTee;
    private IBaseFilter m_IBaseFilter;

    /// <summary>
    /// Constuctor
    /// </summary>
    public TeeSink()
    {
        m_SmartTee = new SmartTee();
        m_IBaseFilter = (IBaseFilter)m_SmartTee;
        
        // Penamaan nama filter seunik mungkin
        SetName("CompressionTee " + Guid.NewGuid().ToString());
    }
    
    /// <summary>
    /// Implementasi IBaseFilter
    /// </summary>
    public override IBaseFilter GetFilter()
    {
        return m_IBaseFilter;
    }

    /// <summary>
    /// Bersihkan resource dari TeeSink
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        if (m_SmartTee != null)
        {
            Marshal.ReleaseComObject(m_SmartTee);
            m_IBaseFilter = null;
        }
    }
}
