using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DxPackNet.Video;

/// <summary>
/// Kelas GraphWindow
/// </summary>
internal sealed class GraphWindow : Control, IDisposable, IFilterHost
{
    /// <summary>
    /// DirectShow-Interfaces in .NET
    /// </summary>
    internal IGraphBuilder GraphBuilder;
    internal ICaptureGraphBuilder2 CaptureBuilder;

    /// <summary>
    /// Interfaces yang akan di implementasikan
    /// </summary>
    private IMediaControl m_mediaControl;
    private IMediaEventEx m_mediaEventEx;

    /// <summary>
    /// List dari filter-filter yang di rangkaikan di graph
    /// </summary>
    public readonly List<IFilterNode> Sinks;

    /// <summary>
    /// Constructor
    /// </summary>
    public GraphWindow()
        : base()
    {
        Sinks = new List<IFilterNode>();
    }

    /// <summary>
    /// Nomor pesan window untuk event graph
    /// </summary>
    internal static readonly int GraphEventMessage = 32769;

    /// <summary>
    /// Mengatur graph
    /// </summary>
    public void BuildGraph()
    {
        try
        {
            GraphBuilder = ComHelper.CreateComObject<IGraphBuilder>(MediaConstants.FilterGraph);

            object captureGraphBuilder = null;
            Guid rclsid = MediaConstants.CaptureGraphBuilder2;
            Guid riid = typeof(ICaptureGraphBuilder2).GUID;
            try
            {
                captureGraphBuilder = ComHelper.CreateComObjectUntyped(ref rclsid, ref riid);
                CaptureBuilder = (ICaptureGraphBuilder2)captureGraphBuilder;
                // Clearing the local hands ownership to CaptureBuilder, so the finally block
                // releases the object only when the cast failed.
                captureGraphBuilder = null;
            }
            finally
            {
                if (captureGraphBuilder != null)
                {
                    Marshal.ReleaseComObject(captureGraphBuilder);
                    captureGraphBuilder = null;
                    CaptureBuilder = null;
                }
            }

            // The capture builder works on this graph, and RenderStream below depends on this
            // link.
            CaptureBuilder.SetFiltergraph(GraphBuilder);

            // Both interfaces come from the same filter graph object as GraphBuilder.
            m_mediaControl = (IMediaControl)GraphBuilder;
            m_mediaEventEx = (IMediaEventEx)GraphBuilder;

            // Reading Handle creates the window if needed. Graph events are then posted to it as
            // GraphEventMessage and handled in WndProc.
            int hr = m_mediaEventEx.SetNotifyWindow(Handle, GraphEventMessage, IntPtr.Zero);
            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }
        }
        catch (Exception)
        {
            // On any failure, the COM objects created so far are released but the control itself
            // stays alive, and then the original exception is rethrown.
            Teardown(false);
            throw;
        }
    }

    /// <summary>
    /// Pembuangan obyek filter
    /// </summary>
    public new void Dispose()
    {
        // Iterates a copy because disposing a filter may change Sinks. Errors are swallowed so one
        // failing filter does not stop the others or the graph teardown.
        IFilterNode[] filters = Sinks.ToArray();

        foreach (IFilterNode filter in filters)
        {
            try
            {
                filter.Dispose();
            }
            catch (Exception)
            {
            }
        }

        Teardown(true);
    }

    /// <summary>
    /// Destructor
    /// </summary>
    ~GraphWindow()
    {
        Dispose(false);
    }

    /// <summary>
    /// Membersihkan filter graph dan menghapus resource
    /// </summary>
    /// <param name="callDispose"></param>
    public void Teardown(bool callDispose)
    {
        try
        {
            // Stops the graph before anything is released. Each field is cleared only when its
            // call succeeded.
            if (m_mediaControl != null)
            {
                try
                {
                    m_mediaControl.Stop();
                    m_mediaControl = null;
                }
                catch
                {
                }
            }

            if (m_mediaEventEx != null)
            {
                try
                {
                    // Detaches the notify window so no more graph messages are posted to a handle
                    // that is going away.
                    m_mediaEventEx.SetNotifyWindow(IntPtr.Zero, GraphEventMessage, IntPtr.Zero);
                    m_mediaEventEx = null;
                }
                catch
                {
                }
            }

            if (GraphBuilder != null)
            {
                Marshal.ReleaseComObject(GraphBuilder);
                GraphBuilder = null;
            }

            if (CaptureBuilder != null)
            {
                Marshal.ReleaseComObject(CaptureBuilder);
                CaptureBuilder = null;
            }
        }
        finally
        {
            // base.Dispose runs even if a release throws. Passing false, as BuildGraph does, keeps
            // the control usable.
            if (callDispose)
            {
                base.Dispose();
            }
        }
    }

    /// <summary>
    /// WndProc, untuk menangani event dari video stream
    /// </summary>
    /// <param name="m"></param>
    protected override void WndProc(ref System.Windows.Forms.Message m)
    {
        // Graph messages are consumed here and never passed to the base handler. They are ignored
        // once the event interface has been released.
        if (m.Msg == GraphEventMessage)
        {
            if (m_mediaEventEx != null)
            {
                DrainEvents();
            }
        }
        else
        {
            base.WndProc(ref m);
        }
    }

    /// <summary>
    /// Method untuk mengambil dan membebaskan event dari graph
    /// </summary>
    private void DrainEvents()
    {
        IntPtr p1, p2;
        int hr = 0;
        FilterEvent evCode;

        // A zero timeout keeps GetEvent from blocking. The loop ends when GetEvent fails because
        // the queue is empty, or when freeing fails. Events are discarded, but every fetched one
        // has its parameters freed.
        do
        {
            hr = m_mediaEventEx.GetEvent(out evCode, out p1, out p2, 0);
            if (hr < 0)
                break;
            hr = m_mediaEventEx.FreeEventParams(evCode, p1, p2);
        } while (hr == 0);
    }

    /// <summary>
    /// Menyiapkan semua filter yang terdaftar
    /// </summary>
    public void PrepareSinks()
    {
        foreach (IFilterNode node in Sinks)
        {
            // For SampleGrabberSink this adds the grabber to the graph, and that call must not add
            // to Sinks while this loop runs.
            node.OnGraphConnected();
        }
    }

    /// <summary>
    /// Menjalankan graph
    /// </summary>
    public void Start()
    {
        if (m_mediaControl != null)
        {
            // Only negative results count as failure. A positive result, such as a state change
            // still in progress, is accepted.
            int hr = m_mediaControl.Run();
            if (hr < 0)
            {
                throw new ApplicationException("Failed to run graph, Error = " + hr);
            }
        }
    }

    /// <summary>
    /// Menghentikan graph
    /// </summary>
    public void Stop()
    {
        if (m_mediaControl != null)
        {
            m_mediaControl.Stop();
        }
    }

    /// <summary>
    /// Mengambil status graph
    /// </summary>
    /// <param name="timeout">Batas waktu</param>
    /// <param name="state">Status graph</param>
    public void GetState(int timeout, out int state)
    {
        // state stays 0 when no graph was built. The result code of GetState is not checked.
        state = 0;
        if (m_mediaControl != null)
        {
            m_mediaControl.GetState(timeout, out state);
        }
    }

    /// <summary>
    /// Merangkai stream dari source ke compressor dan renderer
    /// </summary>
    public void RenderStream(DxPinCategoryEnum category, DxMediaTypeEnum mediaType, object source, FilterNodeBase compressor, FilterNodeBase renderer)
    {
        ClsidHolder categoryGuid = new ClsidHolder(MediaConstants.PinCategories[category]);
        // None passes a null type, which leaves the media type unrestricted.
        ClsidHolder typeGuid = mediaType == DxMediaTypeEnum.None ? null : new ClsidHolder(MediaConstants.MediaTypes[mediaType]);

        // Wrapped filters are unwrapped, and any other object goes to RenderStream as given. A
        // null compressor or renderer is passed as null.
        if (source is FilterNodeBase)
        {
            source = ((FilterNodeBase)source).GetFilter();
        }

        int hr = CaptureBuilder.RenderStream(categoryGuid, typeGuid, source, compressor == null ? null : compressor.GetFilter(), renderer == null ? null : renderer.GetFilter());
        if (hr < 0)
        {
            Marshal.ThrowExceptionForHR(hr);
        }
    }

    /// <summary>
    /// Menyambungkan dua filter
    /// </summary>
    public void ConnectFilters(FilterNodeBase source, FilterNodeBase target)
    {
        ComHelper.ConnectFilters(GraphBuilder, source.GetFilter(), target.GetFilter());
    }

    /// <summary>
    /// Implementasi dari interface IFilterHost
    /// </summary>
    /// <param name="Filter"></param>
    /// <returns></returns>
    int IFilterHost.Add(FilterNodeBase Filter)
    {
        return ((IFilterHost)this).Add(Filter, true);
    }

    /// <summary>
    /// Implementasi dari Interface IFilterHost
    /// </summary>
    /// <param name="Filter"></param>
    /// <returns></returns>
    int IFilterHost.Remove(FilterNodeBase Filter)
    {
        // Filters owned by another graph are left alone, and 0 is returned.
        if (Filter.GetOwner() == this)
        {
            Sinks.Remove((IFilterNode)Filter);
            return GraphBuilder.RemoveFilter(Filter.GetFilter());
        }
        return 0;
    }

    /// <summary>
    /// Implementasi dari interface IFilterHost
    /// </summary>
    /// <param name="Filter"></param>
    /// <param name="Render"></param>
    /// <returns></returns>
    int IFilterHost.Add(FilterNodeBase Filter, bool Render)
    {
        // With Render false the filter joins the graph only, not Sinks. The single-argument Add
        // uses true.
        if (Render)
        {
            Sinks.Add((IFilterNode)Filter);
        }

        return GraphBuilder.AddFilter(Filter.GetFilter(), Filter.GetName());
    }

    /// <summary>
    /// Implementasi dari interface IFilterHost
    /// </summary>
    /// <param name="Node"></param>
    void IFilterHost.Register(IFilterNode Node)
    {
        // Registration is idempotent, so repeated calls never duplicate a node.
        if (!Sinks.Contains(Node))
        {
            Sinks.Add(Node);
        }
    }

}

/// <summary>
/// Kelas ClsidHolder
/// </summary>
[StructLayout(LayoutKind.Sequential)]
[ComVisible(false)]
internal sealed class ClsidHolder
{
    /// <summary>
    /// Contructor
    /// </summary>
    /// <param name="guid">Guid</param>
    public ClsidHolder(Guid guid)
    {
        // A class with sequential layout marshals as a pointer to its fields, so a null reference
        // can stand for an omitted GUID.
        this.Clsid = guid;
    }
    
    /// <summary>
    /// Media Guid
    /// </summary>
    public Guid Clsid;
}

/// <summary>
/// Kelas TimestampHolder
/// </summary>
[StructLayout(LayoutKind.Sequential)]
[ComVisible(false)]
internal sealed class TimestampHolder
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="value">bilangan</param>
    public TimestampHolder(long value)
    {
        // Marshals as a pointer to the value, so null can stand for an omitted time.
        this.Ticks = value;
    }
    
    /// <summary>
    /// Nilai waktu
    /// </summary>
    public long Ticks;
}
