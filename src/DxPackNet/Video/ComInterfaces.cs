using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DxPackNet.Video
{
    /// <summary>
    /// Interface filter DirectShow (IMediaFilter sampai EnumPins)
    /// </summary>
    [ComImport, Guid("56a86895-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IBaseFilter
    {
        /// <summary>
        /// Declared in COM vtable slot order: IPersist's GetClassID, then IMediaFilter, then
        /// EnumPins. Reordering or inserting a method shifts every later slot. PreserveSig returns
        /// the HRESULT instead of throwing.
        /// </summary>
        [PreserveSig]
        int GetClassID(out Guid pClassID);

        [PreserveSig]
        int Stop();

        [PreserveSig]
        int Pause();

        [PreserveSig]
        int Run(long tStart);

        [PreserveSig]
        int GetState(int dwMilliSecsTimeout, out int filtState);

        [PreserveSig]
        int SetSyncSource(IntPtr pClock);

        [PreserveSig]
        int GetSyncSource(out IntPtr pClock);

        [PreserveSig]
        int EnumPins(out IEnumPins ppEnum);
    }

    /// <summary>
    /// Enumerator pin dari sebuah filter
    /// </summary>
    [ComImport, Guid("56a86892-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IEnumPins
    {
        /// <summary>
        /// Only Next is declared, so any further IEnumPins methods must be added after it in vtable
        /// order. The array must hold at least cPins entries, and pcFetched tells how many were
        /// filled.
        /// </summary>
        [PreserveSig]
        int Next(int cPins, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IPin[] ppPins, out int pcFetched);
    }

    /// <summary>
    /// Pin dari sebuah filter
    /// </summary>
    [ComImport, Guid("56a86891-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IPin
    {
        /// <summary>
        /// MediaTypeInfo is a class, so it is marshaled as a pointer to the media type and can be
        /// passed as null.
        /// </summary>
        [PreserveSig]
        int Connect(IPin pReceivePin, [In] MediaTypeInfo pmt);

        [PreserveSig]
        int ReceiveConnection(IPin pConnector, [In] MediaTypeInfo pmt);

        [PreserveSig]
        int Disconnect();

        [PreserveSig]
        int ConnectedTo(out IPin ppPin);

        [PreserveSig]
        int ConnectionMediaType([Out] MediaTypeInfo pmt);

        /// <summary>
        /// Takes a raw pointer, so the caller supplies and reads the pin info memory itself.
        /// </summary>
        [PreserveSig]
        int QueryPinInfo(IntPtr pInfo);

        [PreserveSig]
        int QueryDirection(out PinDirection pPinDir);
    }

    /// <summary>
    /// Filter graph (IFilterGraph sampai Connect)
    /// </summary>
    [ComImport, Guid("56a868a9-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IGraphBuilder
    {
        /// <summary>
        /// Slots up to SetDefaultSyncSource belong to IFilterGraph. Connect is the first
        /// IGraphBuilder slot, and the later IGraphBuilder methods are not declared.
        /// </summary>
        [PreserveSig]
        int AddFilter(IBaseFilter pFilter, [MarshalAs(UnmanagedType.LPWStr)] string pName);

        [PreserveSig]
        int RemoveFilter(IBaseFilter pFilter);

        /// <summary>
        /// The enumerator comes back as a raw pointer, so the caller holds that reference and has
        /// to release it.
        /// </summary>
        [PreserveSig]
        int EnumFilters(out IntPtr ppEnum);

        [PreserveSig]
        int FindFilterByName([MarshalAs(UnmanagedType.LPWStr)] string pName, out IBaseFilter ppFilter);

        [PreserveSig]
        int ConnectDirect(IPin ppinOut, IPin ppinIn, [In] MediaTypeInfo pmt);

        [PreserveSig]
        int Reconnect(IPin ppin);

        [PreserveSig]
        int Disconnect(IPin ppin);

        [PreserveSig]
        int SetDefaultSyncSource();

        [PreserveSig]
        int Connect(IPin ppinOut, IPin ppinIn);
    }

    /// <summary>
    /// Pembangun capture graph
    /// </summary>
    [ComImport, Guid("93E5A4E0-2D50-11d2-ABFA-00A0C9C6E38D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ICaptureGraphBuilder2
    {
        [PreserveSig]
        int SetFiltergraph(IGraphBuilder pfg);

        [PreserveSig]
        int GetFiltergraph(out IGraphBuilder ppfg);

        /// <summary>
        /// ppf and ppSink are two interfaces returned by the same call.
        /// </summary>
        [PreserveSig]
        int SetOutputFileName([In] ref Guid pType, [MarshalAs(UnmanagedType.LPWStr)] string lpstrFile, out IBaseFilter ppf, out IFileSinkFilter ppSink);

        [PreserveSig]
        int FindInterface([In] ClsidHolder pCategory, [In] ClsidHolder pType, IBaseFilter pf, [In] ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppint);

        [PreserveSig]
        int RenderStream([In] ClsidHolder pCategory, [In] ClsidHolder pType, [MarshalAs(UnmanagedType.IUnknown)] object pSource, IBaseFilter pfCompressor, IBaseFilter pfRenderer);
    }

    /// <summary>
    /// Kontrol jalannya graph
    /// </summary>
    [ComImport, Guid("56a868b1-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    internal interface IMediaControl
    {
        /// <summary>
        /// As a dual interface, the IDispatch slots come ahead of Run in the vtable.
        /// </summary>
        [PreserveSig]
        int Run();

        [PreserveSig]
        int Pause();

        [PreserveSig]
        int Stop();

        [PreserveSig]
        int GetState(int msTimeout, out int pfs);
    }

    /// <summary>
    /// Event dari graph (IMediaEvent sampai SetNotifyWindow)
    /// </summary>
    [ComImport, Guid("56a868c0-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    internal interface IMediaEventEx
    {
        [PreserveSig]
        int GetEventHandle(out IntPtr hEvent);

        /// <summary>
        /// lParam1 and lParam2 from GetEvent go back to FreeEventParams together with the same
        /// event code.
        /// </summary>
        [PreserveSig]
        int GetEvent(out FilterEvent lEventCode, out IntPtr lParam1, out IntPtr lParam2, int msTimeout);

        [PreserveSig]
        int WaitForCompletion(int msTimeout, out int pEvCode);

        [PreserveSig]
        int CancelDefaultHandling(int lEvCode);

        [PreserveSig]
        int RestoreDefaultHandling(int lEvCode);

        [PreserveSig]
        int FreeEventParams(FilterEvent lEvCode, IntPtr lParam1, IntPtr lParam2);

        [PreserveSig]
        int SetNotifyWindow(IntPtr hwnd, int lMsg, IntPtr lInstanceData);
    }

    /// <summary>
    /// Enumerator device per kategori
    /// </summary>
    [ComImport, Guid("29840822-5B84-11D0-BD3B-00A0C911CE86"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ICreateDevEnum
    {
        [PreserveSig]
        int CreateClassEnumerator([In] ref Guid pType, out IEnumMoniker ppEnumMoniker, int dwFlags);
    }

    /// <summary>
    /// Properti dari moniker device
    /// </summary>
    [ComImport, Guid("55272A00-42CB-11CE-8135-00AA004BB851"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IPropertyBag
    {
        [PreserveSig]
        int Read([MarshalAs(UnmanagedType.LPWStr)] string pszPropName, ref object pVar, IntPtr pErrorLog);
    }

    /// <summary>
    /// Filter sample grabber
    /// </summary>
    [ComImport, Guid("6B652FFF-11FE-4fce-92AD-0266B5D7C78F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ISampleGrabber
    {
        /// <summary>
        /// SetCallback's second argument selects whether the grabber calls SampleCB or BufferCB on
        /// the callback object.
        /// </summary>
        [PreserveSig]
        int SetOneShot([MarshalAs(UnmanagedType.Bool)] bool OneShot);

        [PreserveSig]
        int SetMediaType([In] MediaTypeInfo pmt);

        [PreserveSig]
        int GetConnectedMediaType([Out] MediaTypeInfo pmt);

        [PreserveSig]
        int SetBufferSamples([MarshalAs(UnmanagedType.Bool)] bool BufferThem);

        /// <summary>
        /// pBufferSize is passed by reference, so the size is read on entry and written back on
        /// return.
        /// </summary>
        [PreserveSig]
        int GetCurrentBuffer(ref int pBufferSize, IntPtr pBuffer);

        [PreserveSig]
        int GetCurrentSample(out IMediaSample ppSample);

        [PreserveSig]
        int SetCallback(ISampleGrabberCB pCallback, int WhichMethodToCallback);
    }

    /// <summary>
    /// Callback dari sample grabber
    /// </summary>
    [ComImport, Guid("0579154A-2B53-4994-B0D0-E773148EFF85"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ISampleGrabberCB
    {
        [PreserveSig]
        int SampleCB(double SampleTime, IMediaSample pSample);

        [PreserveSig]
        int BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen);
    }

    /// <summary>
    /// Sample media
    /// </summary>
    [ComImport, Guid("56a8689a-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IMediaSample
    {
    }

    /// <summary>
    /// Konfigurasi format stream dari pin
    /// </summary>
    [ComImport, Guid("C6E13340-30AC-11d0-A18C-00A0C9118956"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAMStreamConfig
    {
    }

    /// <summary>
    /// Konfigurasi profile WM ASF Writer
    /// </summary>
    [ComImport, Guid("45086030-F7E4-486a-B504-826BB5792A3B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IConfigAsfWriter
    {
        [PreserveSig]
        int ConfigureFilterUsingProfileId(int dwProfileId);

        [PreserveSig]
        int GetCurrentProfileId(out int pdwProfileId);

        /// <summary>
        /// LPStruct passes the Guid by pointer, matching a REFGUID parameter.
        /// </summary>
        [PreserveSig]
        int ConfigureFilterUsingProfileGuid([In, MarshalAs(UnmanagedType.LPStruct)] Guid guidProfile);

        [PreserveSig]
        int GetCurrentProfileGuid(out Guid pProfileGuid);
    }

    /// <summary>
    /// Nama file tujuan dari filter penulis
    /// </summary>
    [ComImport, Guid("A2104830-7C70-11CF-8BCE-00AA00A3F1A6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IFileSinkFilter
    {
        [PreserveSig]
        int SetFileName([MarshalAs(UnmanagedType.LPWStr)] string pszFileName, [In] MediaTypeInfo pmt);

        /// <summary>
        /// The out string is copied to managed memory, and the marshaler frees the native copy with
        /// CoTaskMemFree.
        /// </summary>
        [PreserveSig]
        int GetCurFile([MarshalAs(UnmanagedType.LPWStr)] out string ppszFileName, [Out] MediaTypeInfo pmt);
    }

    /// <summary>
    /// Penyedia service COM
    /// </summary>
    [ComImport, Guid("6d5140c1-7436-11ce-8034-00aa006009fa"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IServiceProvider
    {
        /// <summary>
        /// Inside DxPackNet.Video this name hides System.IServiceProvider, so code in this
        /// namespace gets the COM interface.
        /// </summary>
        [PreserveSig]
        int QueryService(ref Guid guidService, ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppvObject);
    }

    /// <summary>
    /// Writer Windows Media lanjutan (IWMWriterAdvanced sampai SetLiveSource)
    /// </summary>
    [ComImport, Guid("962dc1ec-c046-4db8-9cc7-26ceae500817"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IWMWriterAdvanced2
    {
        /// <summary>
        /// Only the leading IWMWriterAdvanced slots are declared, in vtable order.
        /// </summary>
        [PreserveSig]
        int GetSinkCount(out int pcSinks);

        /// <summary>
        /// Returns a raw pointer, so the reference it carries is the caller's to release.
        /// </summary>
        [PreserveSig]
        int GetSink(int dwSinkNum, out IntPtr ppSink);

        [PreserveSig]
        int AddSink(IWMWriterNetworkSink pSink);

        [PreserveSig]
        int RemoveSink(IWMWriterNetworkSink pSink);

        /// <summary>
        /// cns values count 100-nanosecond units, and msSampleSendTime is in milliseconds.
        /// </summary>
        [PreserveSig]
        int WriteStreamSample(short wStreamNum, long cnsSampleTime, int msSampleSendTime, long cnsSampleDuration, int dwFlags, IntPtr pSample);

        [PreserveSig]
        int SetLiveSource([MarshalAs(UnmanagedType.Bool)] bool fIsLiveSource);
    }

    /// <summary>
    /// Sink jaringan Windows Media (IWMWriterSink sampai Close)
    /// </summary>
    [ComImport, Guid("96406be7-2b2b-11d3-b36b-00c04f6108ff"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IWMWriterNetworkSink
    {
        /// <summary>
        /// Slots up to OnEndWriting come from IWMWriterSink. The network sink methods start at
        /// SetMaximumClients.
        /// </summary>
        [PreserveSig]
        int OnHeader(IntPtr pHeader);

        [PreserveSig]
        int IsRealTime([MarshalAs(UnmanagedType.Bool)] out bool pfRealTime);

        [PreserveSig]
        int AllocateDataUnit(int cbDataUnit, out IntPtr ppDataUnit);

        [PreserveSig]
        int OnDataUnit(IntPtr pDataUnit);

        [PreserveSig]
        int OnEndWriting();

        [PreserveSig]
        int SetMaximumClients(int dwMaxClients);

        [PreserveSig]
        int GetMaximumClients(out int pdwMaxClients);

        [PreserveSig]
        int SetNetworkProtocol(NetworkProtocol protocol);

        [PreserveSig]
        int GetNetworkProtocol(out NetworkProtocol pProtocol);

        /// <summary>
        /// The caller allocates the buffer. pcchURL gives its size in characters on entry and is
        /// written back on return.
        /// </summary>
        [PreserveSig]
        int GetHostURL(IntPtr pwszURL, ref int pcchURL);

        /// <summary>
        /// The port number is passed by reference, so it is both read and written.
        /// </summary>
        [PreserveSig]
        int Open(ref int pdwPortNum);

        [PreserveSig]
        int Disconnect();

        [PreserveSig]
        int Close();
    }

    /// <summary>
    /// CoClass filter Smart Tee
    /// </summary>
    [ComImport, Guid("CC58E280-8AA1-11d1-B3F1-00AA003761C5")]
    internal class SmartTee
    {
    }

    /// <summary>
    /// CoClass filter WM ASF Writer
    /// </summary>
    [ComImport, Guid("7c23220e-55bb-11d3-8b16-00c04fb6bd3d")]
    internal class WMAsfWriter
    {
    }
}
