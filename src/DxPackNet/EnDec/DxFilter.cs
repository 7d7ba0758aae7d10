using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using DxPackNet.Video;

/// <summary>
/// Filter yang dibuat dari moniker sebuah device
/// </summary>
internal sealed class DeviceFilter : FilterNodeBase
{
    private IBaseFilter m_IBaseFilter;
    private IMoniker m_moniker;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="name">Nama filter</param>
    /// <param name="moniker">Moniker device</param>
    public DeviceFilter(string name, IMoniker moniker)
    {
        SetName(name);
        SetMoniker(moniker);
    }

    /// <summary>
    /// Mengembalikan moniker device
    /// </summary>
    public IMoniker GetMoniker()
    {
        return m_moniker;
    }

    /// <summary>
    /// Mengatur moniker dan membuat objek IBaseFilter dari moniker tersebut
    /// </summary>
    /// <param name="moniker">Moniker device</param>
    public void SetMoniker(IMoniker moniker)
    {
        if (m_moniker != moniker)
        {
            object filterObject = null;
            try
            {
                Guid iid = typeof(IBaseFilter).GUID;
                moniker.BindToObject(null, null, ref iid, out filterObject);
                m_IBaseFilter = (IBaseFilter)filterObject;
                filterObject = null;
                m_moniker = moniker;
            }
            finally
            {
                if (filterObject != null)
                {
                    Marshal.ReleaseComObject(filterObject);
                }
                filterObject = null;
            }
        }
    }

    /// <summary>
    /// Implementasi IBaseFilter
    /// </summary>
    public override IBaseFilter GetFilter()
    {
        return m_IBaseFilter;
    }

    /// <summary>
    /// Bersihkan resource
    /// </summary>
    public override void Dispose()
    {
        if (m_IBaseFilter != null)
        {
            base.Dispose();
            Marshal.ReleaseComObject(m_IBaseFilter);
            m_IBaseFilter = null;
        }
    }
}
