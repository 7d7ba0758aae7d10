using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using DxPackNet;
using DxPackNet.Video;
using DxPackNet.Common;

/// <summary>
/// Each nested class resolves its entry points once, in its static constructor, the first time any
/// member is touched. A failure there surfaces as TypeInitializationException, and the class stays
/// unusable for the rest of the process.
/// </summary>
internal sealed class NativeMethods {
        internal static class AviMethods {
        private static NativeLibraryLoader loader;

        public static AviInitCallback AviInit;

        public static AviExitCallback AviExit;

        public static AviOpenFileCallback AviOpenFile;

        public static AviStreamInfoCallback AviGetStreamInfo;

        public static AviStreamSetFormatCallback AviStreamSetFormat;

        public static AviStreamWriteCallback AviStreamWrite;

        public static AviStreamReadCallback AviStreamReadFormat;

        public static AviWriteFrameCallback AviWriteFrame;

        public static AviStreamCloseCallback AviStreamClose;

        public static AviReleaseCallback AviStreamRelease;

        public static AviGetStreamCallback AviGetStream;

        public static AviFileReleaseCallback AviFileRelease;

        public static AviMakeStreamsCallback AviMakeFileStreams;

        public static AviCompressOptionsCallback AviCompressOptionsSet;

        public static AviCreateCompressedCallback AviCreateCompressedStream;

        static AviMethods() {
            loader = new NativeLibraryLoader(StringDecoder.GetString(2137374854));
            AviInit = loader.GetFunction<AviInitCallback>(StringDecoder.GetString(2137374901), false);
            AviExit = loader.GetFunction<AviExitCallback>(StringDecoder.GetString(2137374883), false);
            AviOpenFile = loader.GetFunction<AviOpenFileCallback>(StringDecoder.GetString(2137374929), false);
            AviGetStreamInfo = loader.GetFunction<AviStreamInfoCallback>(StringDecoder.GetString(2137374924), false);
            AviStreamSetFormat = loader.GetFunction<AviStreamSetFormatCallback>(StringDecoder.GetString(2137374947), false);
            AviStreamWrite = loader.GetFunction<AviStreamWriteCallback>(StringDecoder.GetString(2137374947), false);
            AviStreamReadFormat = loader.GetFunction<AviStreamReadCallback>(StringDecoder.GetString(2137375000), false);
            AviWriteFrame = loader.GetFunction<AviWriteFrameCallback>(StringDecoder.GetString(2137375038), false);
            AviStreamClose = loader.GetFunction<AviStreamCloseCallback>(StringDecoder.GetString(2137375019), false);
            AviStreamRelease = loader.GetFunction<AviReleaseCallback>(StringDecoder.GetString(2137375042), false);
            AviGetStream = loader.GetFunction<AviGetStreamCallback>(StringDecoder.GetString(2137375103), false);
            AviFileRelease = loader.GetFunction<AviFileReleaseCallback>(StringDecoder.GetString(2137375126), false);
            AviMakeFileStreams = loader.GetFunction<AviMakeStreamsCallback>(StringDecoder.GetString(2137375117), false);
            AviCompressOptionsSet = loader.GetFunction<AviCompressOptionsCallback>(StringDecoder.GetString(2137375164), false);
            AviCreateCompressedStream = loader.GetFunction<AviCreateCompressedCallback>(StringDecoder.GetString(2137375145), false);
        }

        public delegate void AviInitCallback();

        public delegate int AviReleaseCallback(nint p0);

        public delegate void AviExitCallback();

        public delegate int AviOpenFileCallback(ref nint p0, string p1, int p2, nint p3);

        public delegate int AviStreamInfoCallback(nint p0, ref nint p1, AviStreamInfoA p2);

        public delegate int AviGetStreamCallback(nint p0, ref nint p1, int p2, int p3);

        public delegate int AviCreateCompressedCallback(ref nint p0, nint p1, RefAviCompressOptions p2, int p3);

        public delegate int AviFileReleaseCallback(ref nint p0, nint p1);

        public delegate int AviWriteFrameCallback(nint p0, int p1, int p2, byte[] p3, int p4, int p5, ref int p6, ref int p7);

        public delegate int AviStreamWriteCallback(nint p0, int p1, object p2, int p3);

        public delegate int AviStreamSetFormatCallback(nint p0, int p1, nint p2, int p3);

        public delegate int AviStreamCloseCallback(nint p0);

        public delegate int AviStreamReadCallback(nint p0, int p1, nint p2, ref int p3);

        public delegate int AviMakeStreamsCallback(string p0, nint p1, nint p2, int p3, nint[] p4, AviCompressOptions[] p5);

        public delegate int AviCompressOptionsCallback(nint p0, int p1, int p2, ref nint p3, ref RefAviCompressOptions p4);
    }

    internal static class GdiMethods {
        private static NativeLibraryLoader loader;

        public static DisplayDeviceNameCallback DisplayDeviceName;

        public static CreateCompatibleDcCallback CreateCompatibleDc;

        public static CreateBitmapCallback CreateBitmapHandle;

        public static SetDibBitsCallback SetDibBitsHandle;

        public static GetDibBitsCallback GetDibBits;

        public static CreateDibSectionCallback CreateDibSection;

        public static DeleteObjectCallback DeleteObject;

        public static SelectObjectCallback SelectObject;

        public static BitBltCallback BitBlt;

        public static DeleteDcCallback DeleteDc;

        static GdiMethods() {
            loader = new NativeLibraryLoader(StringDecoder.GetString(2137375179));
            DisplayDeviceName = loader.GetFunction<DisplayDeviceNameCallback>(StringDecoder.GetString(2137375227), false);
            CreateCompatibleDc = loader.GetFunction<CreateCompatibleDcCallback>(StringDecoder.GetString(2137375211), false);
            CreateBitmapHandle = loader.GetFunction<CreateBitmapCallback>(StringDecoder.GetString(2137376256), false);
            SetDibBitsHandle = loader.GetFunction<SetDibBitsCallback>(StringDecoder.GetString(2137376293), false);
            GetDibBits = loader.GetFunction<GetDibBitsCallback>(StringDecoder.GetString(2137376341), false);
            CreateDibSection = loader.GetFunction<CreateDibSectionCallback>(StringDecoder.GetString(2137376341), false);
            DeleteObject = loader.GetFunction<DeleteObjectCallback>(StringDecoder.GetString(2137376332), false);
            SelectObject = loader.GetFunction<SelectObjectCallback>(StringDecoder.GetString(2137376379), false);
            BitBlt = loader.GetFunction<BitBltCallback>(StringDecoder.GetString(2137376406), false);
            DeleteDc = loader.GetFunction<DeleteDcCallback>(StringDecoder.GetString(2137376411), false);
        }

        public delegate nint CreateCompatibleDcCallback(nint hdc);

        public delegate nint GetDibBitsCallback(nint p0, BitmapInfo p1, uint p2, ref byte[] p3, nint p4, int p5);

        public delegate nint CreateBitmapCallback(nint p0, int p1, int p2);

        public delegate int SetDibBitsCallback(nint p0, nint p1, uint p2, uint p3, byte[] p4, BitmapInfo p5, uint p6);

        public delegate nint DisplayDeviceNameCallback(string p0, string p1, StringBuilder p2, nint p3);

        public delegate nint SelectObjectCallback(nint hdc, nint handle);

        public delegate nint CreateDibSectionCallback(nint hdc, BitmapInfo bitmapInfo, uint usage, ref nint bits, nint section, int offset);

        public delegate int DeleteObjectCallback(nint handle);

        public delegate int DeleteDcCallback(nint hdc);

        public delegate int BitBltCallback(nint hdcTarget, int x, int y, int width, int height, nint hdcSource, int xSource, int ySource, int rop);
    }

    internal static class UserMethods {
        private static NativeLibraryLoader loader;

        public static GetSystemMetricsCallback GetSystemMetrics;

        public static GetWindowDcCallback GetWindowDc;

        public static ReleaseWindowDcCallback ReleaseWindowDc;

        public static GetCursorInfoCallback GetCursorInfo;

        static UserMethods() {
            loader = new NativeLibraryLoader(StringDecoder.GetString(2137376394));
            GetSystemMetrics = loader.GetFunction<GetSystemMetricsCallback>(StringDecoder.GetString(2137376443), false);
            GetWindowDc = loader.GetFunction<GetWindowDcCallback>(StringDecoder.GetString(2137376466), false);
            ReleaseWindowDc = loader.GetFunction<ReleaseWindowDcCallback>(StringDecoder.GetString(2137376454), false);
            GetCursorInfo = loader.GetFunction<GetCursorInfoCallback>(StringDecoder.GetString(2137376502), false);
        }

        public delegate int GetSystemMetricsCallback(int index);

        public delegate nint GetWindowDcCallback(nint window);

        public delegate int ReleaseWindowDcCallback(nint window, nint hdc);

        public delegate int GetCursorInfoCallback(CursorInfo info);
    }

    internal static class ComMethods {
        private static NativeLibraryLoader loader;

        public static CreateNetworkSinkCallback CreateNetworkSink;

        static ComMethods() {
            loader = new NativeLibraryLoader(StringDecoder.GetString(2137376660));
            CreateNetworkSink = loader.GetFunction<CreateNetworkSinkCallback>(StringDecoder.GetString(2137376642), false);
        }

        /// <summary>
        /// The out parameter is marshaled as a raw IUnknown and cast to the needed interface by the
        /// caller.
        /// </summary>
        public delegate uint CreateNetworkSinkCallback([MarshalAs(UnmanagedType.IUnknown)] out object sink);
    }

    internal static class VideoCodecMethods {
        internal static VideoCodecStartCallback VideoCodecStart;

        internal static VideoCodecSetupCallback VideoCodecSetup;

        internal static VideoCodecConfigureCallback VideoCodecConfigure;

        internal static VideoCodecStopCallback VideoCodecStop;

        internal static VideoCodecCloseCallback VideoCodecClose;

        internal static VideoCodecLookupCallback VideoCodecLookup;

        private static NativeLibraryLoader loader;

        static VideoCodecMethods() {
            loader = new NativeLibraryLoader(StringDecoder.GetString(2137376482));
            VideoCodecStart = loader.GetFunction<VideoCodecStartCallback>(StringDecoder.GetString(2137376530), false);
            VideoCodecSetup = loader.GetFunction<VideoCodecSetupCallback>(StringDecoder.GetString(2137376515), false);
            VideoCodecConfigure = loader.GetFunction<VideoCodecConfigureCallback>(StringDecoder.GetString(2137376569), false);
            VideoCodecStop = loader.GetFunction<VideoCodecStopCallback>(StringDecoder.GetString(2137376595), false);
            VideoCodecClose = loader.GetFunction<VideoCodecCloseCallback>(StringDecoder.GetString(2137376577), false);
            VideoCodecLookup = loader.GetFunction<VideoCodecLookupCallback>(StringDecoder.GetString(2137376638), false);
        }

        internal delegate int VideoCodecLookupCallback(string p0, int p1);

        internal delegate int VideoCodecStartCallback(ref int p0, int p1, VideoCodecOptions p2, int p3, int p4, int p5);

        internal delegate int VideoCodecSetupCallback(int p0, VideoCodecState p1, int p2);

        internal delegate int VideoCodecConfigureCallback(int p0, VideoCodecState p1, int p2);

        internal delegate int VideoCodecStopCallback(int p0);

        internal delegate int VideoCodecCloseCallback(int p0);
    }
    }
internal abstract class FilterNodeBase : IFilterNode, IDisposable {
    protected bool ownsResource = true;
    private string name;
    protected GraphWindow owner = null;

    public virtual string GetName() {
        return name;
    }

    public virtual void SetName(string value) {
        name = value;
    }

    public virtual GraphWindow GetOwner() {
        return owner;
    }

    /// <summary>
    /// An unchanged owner returns early, so the host never sees a duplicate Add. The old host is
    /// detached before the new one is attached, and the field is updated last.
    /// </summary>
    public virtual void SetOwner(GraphWindow value) {
        if (value == owner) {
            return;
        }

        if (owner != null) {
            ((IFilterHost)owner).Remove(this);
        }

        if (value != null) {
            ((IFilterHost)value).Add(this);
        }

        owner = value;
    }

    public abstract IBaseFilter GetFilter();

    /// <summary>
    /// Detaches from the owning graph. A second call finds owner null and does nothing.
    /// </summary>
    public virtual void Dispose() {
        if (owner != null) {
            ((IFilterHost)owner).Remove(this);
            owner = null;
        }
    }

    /// <summary>
    /// Hook run once the graph is connected. The base does nothing.
    /// </summary>
    public virtual void OnGraphConnected() {
    }
}
internal sealed class AsfWriterFilter : FilterNodeBase, IFilterNode, IDisposable {
    private IBaseFilter filter;

    public IPin InputPin;

    public IPin OutputPin;

    public IAMStreamConfig InputStreamConfig;

    public IAMStreamConfig OutputStreamConfig;

    public IWMWriterAdvanced2 AdvancedWriter;

    public IWMWriterNetworkSink NetworkSink;

    public bool IsLiveSource;

    public bool IsSinkOpen;

    public bool IsInitialized;

    public int ListenPort;

    public int MaxClients;

    public AsfWriterFilter() {
        // The Guid suffix gives each instance its own name.
        SetName(StringDecoder.GetString(2137377360) + Guid.NewGuid().ToString());
        filter = (new WMAsfWriter() as IBaseFilter);
        Guid filterClsid = MediaConstants.WMAsfWriter;
        Guid iid = typeof(IBaseFilter).GUID;
        filter = (ComHelper.CreateComObjectUntyped(ref filterClsid, ref iid) as IBaseFilter);
    }

    public override IBaseFilter GetFilter() {
        return filter;
    }

    public MediaTypeIndex GetProfile() {
        IConfigAsfWriter ConfigAsfWriter = (IConfigAsfWriter)filter;
        Guid profileGuid;
        int hr = ConfigAsfWriter.GetCurrentProfileGuid(out profileGuid);
        // Only negative HRESULTs count as failure here, while SetProfile below throws on any
        // nonzero result.
        if (hr < 0) {
            throw new ApplicationException(StringDecoder.GetString(2137377356) + hr);
        }

        return ComHelper.GetCategoryName(profileGuid);
    }

    public void SetProfile(MediaTypeIndex profile) {
        IConfigAsfWriter ConfigAsfWriter = (IConfigAsfWriter)filter;
        // The enum value is used as an index, so a value outside CategoryList throws
        // IndexOutOfRangeException.
        Guid profileGuid = MediaConstants.CategoryList[(int)profile];
        int hr = ConfigAsfWriter.ConfigureFilterUsingProfileGuid(profileGuid);
        if (hr != 0) {
            throw new ApplicationException(StringDecoder.GetString(2137377390) + hr);
        }
    }

    public string GetFileName() {
        IFileSinkFilter iFileSinkFilter = (IFileSinkFilter)filter;
        string ppszFileName = null;
        int hr = iFileSinkFilter.GetCurFile(out ppszFileName, null);
        if (hr < 0) {
            throw new ApplicationException(StringDecoder.GetString(2137377408) + hr);
        }

        return ppszFileName;
    }

    public void SetFileName(string filename) {
        IFileSinkFilter iFileSinkFilter = (IFileSinkFilter)filter;
        int hr = iFileSinkFilter.SetFileName(filename, null);
        if (hr < 0) {
            throw new ApplicationException(StringDecoder.GetString(2137377440) + hr);
        }
    }

    /// <summary>
    /// The order is: stop the filter, close the network sink, disconnect and release the pins,
    /// detach from the owner graph, then release the sink and the filter last. NetworkSink is
    /// checked twice because it is closed early but released only after base.Dispose.
    /// </summary>
    public override void Dispose() {
        if (filter != null) {
            filter.Stop();
        }

        if (NetworkSink != null) {
            NetworkSink.Disconnect();
            NetworkSink.Close();
        }

        if (InputPin != null) {
            InputPin.Disconnect();
            Marshal.ReleaseComObject(InputPin);
        }

        if (OutputPin != null) {
            OutputPin.Disconnect();
            Marshal.ReleaseComObject(OutputPin);
        }

        base.Dispose();
        AdvancedWriter = null;
        InputPin = null;
        OutputPin = null;
        InputStreamConfig = null;
        OutputStreamConfig = null;
        if (NetworkSink != null) {
            Marshal.ReleaseComObject(NetworkSink);
            NetworkSink = null;
        }

        if (filter != null) {
            Marshal.ReleaseComObject(filter);
            filter = null;
        }
    }

    public override void OnGraphConnected() {
        int hr = 0;
        List<IPin> plist = ComHelper.GetPins(filter);
        // With no pins, nothing is assigned and AdvancedWriter stays null.
        if (plist.Count > 0) {
            try {
                InputPin = plist[0];
                // The second pin becomes the output only when there are exactly two pins. With one
                // pin, or three or more, OutputPin and OutputStreamConfig stay null.
                if (plist.Count == 2) {
                    OutputPin = plist[1];
                    OutputStreamConfig = (IAMStreamConfig)OutputPin;
                }

                // A direct cast, so a pin that does not expose IAMStreamConfig throws
                // InvalidCastException here.
                InputStreamConfig = (IAMStreamConfig)InputPin;
                DxPackNet.Video.IServiceProvider serviceProvider = (DxPackNet.Video.IServiceProvider)filter;
                Guid guidService = typeof(IWMWriterAdvanced2).GUID;
                object ppvObject = null;
                hr = serviceProvider.QueryService(ref guidService, ref guidService, out ppvObject);
                AdvancedWriter = (IWMWriterAdvanced2)ppvObject;
                serviceProvider = null;
                ppvObject = null;
                // The network sink is set up only when both ListenPort and MaxClients are
                // positive. The order is: mark the writer live, call RemoveSink(null), configure
                // and open the new sink, then add it. With either value at zero, the writer keeps
                // its existing sinks.
                if (ListenPort > 0 && MaxClients > 0) {
                    hr = AdvancedWriter.SetLiveSource(true);
                    hr = AdvancedWriter.RemoveSink(null);
                    object sinkObject = null;
                    // The native call returns a uint, so success is tested by the top bit, which
                    // is set for failure HRESULTs. The sink is only touched when that bit is
                    // clear, and the "as" cast leaves NetworkSink null if the object lacks the
                    // interface.
                    if ((NativeMethods.ComMethods.CreateNetworkSink(out sinkObject) & 2147483648u) == 0u) {
                        NetworkSink = (sinkObject as IWMWriterNetworkSink);
                        if (NetworkSink != null) {
                            hr = NetworkSink.SetNetworkProtocol(NetworkProtocol.HTTP);
                            hr = NetworkSink.SetMaximumClients(MaxClients);
                            // ListenPort is passed by ref, so this call can write a value back
                            // into the public field.
                            hr = NetworkSink.Open(ref ListenPort);
                            hr = AdvancedWriter.AddSink(NetworkSink);
                        }
                    }
                }
            }
            finally {
                // Runs even if a cast above throws. Every enumerated pin is released except the
                // ones kept in InputPin and OutputPin, which Dispose releases later, and every
                // list slot is cleared.
                for (int j = 0; j < plist.Count; j++) {
                    if (plist[j] != InputPin && plist[j] != OutputPin) {
                        Marshal.ReleaseComObject(plist[j]);
                    }
                    plist[j] = null;
                }
            }
        }
    }
}
/// <summary>
/// Declared as a class with sequential layout, so it is passed to native code by reference without
/// ref.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal sealed class CursorInfo {
    public int Size;

    public int Flags;

    public nint CursorHandle;

    public CursorPosition ScreenPosition;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal sealed class BitmapInfo {
    public BitmapInfoHeader Header;

    /// <summary>
    /// Exactly one palette entry is marshaled inline after the header.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
    public PaletteEntry[] Palette;
}

internal sealed class DesktopCapture : IDisposable, IDxDesktopCapture {
    private nint windowDc;

    private nint memoryDc;

    private nint dibSection;

    private nint bits = IntPtr.Zero;

    private int width;

    private int height;

    private Graphics graphics;

    private BitmapInfo bitmapInfo;

    private bool includeCursor = true;

    public int DisplayWidth {
        get {
            return width;
        }
    }

    public int DisplayHeight {
        get {
            return height;
        }
    }

    public DesktopCapture() : this(bIncludeCursor: true) {
    }

    /// <summary>
    /// Screen size is read once here, so later display changes are not picked up. The 24-bit header
    /// has a positive height, which makes the DIB bottom-up.
    /// </summary>
    public DesktopCapture(bool bIncludeCursor) {
        includeCursor = bIncludeCursor;
        width = NativeMethods.UserMethods.GetSystemMetrics(0);
        height = NativeMethods.UserMethods.GetSystemMetrics(1);
        bitmapInfo = new BitmapInfo();
        bitmapInfo.Header.Size = Marshal.SizeOf(typeof(BitmapInfo));
        bitmapInfo.Header.Width = width;
        bitmapInfo.Header.Height = height;
        bitmapInfo.Header.Planes = 1;
        bitmapInfo.Header.BitCount = 24;
        try {
            windowDc = NativeMethods.UserMethods.GetWindowDc(IntPtr.Zero);
            if (windowDc == IntPtr.Zero) {
                throw new ApplicationException(StringDecoder.GetString(2137376674));
            }

            memoryDc = NativeMethods.GdiMethods.CreateCompatibleDc(windowDc);
            if (memoryDc == IntPtr.Zero) {
                throw new ApplicationException(StringDecoder.GetString(2137376729));
            }

            dibSection = NativeMethods.GdiMethods.CreateDibSection(memoryDc, bitmapInfo, 0u, ref bits, IntPtr.Zero, 0);
            if (dibSection == IntPtr.Zero) {
                throw new ApplicationException(StringDecoder.GetString(2137376767));
            }

            // Selecting the DIB into the memory DC is what makes BitBlt and the cursor drawing
            // write into bits.
            NativeMethods.GdiMethods.SelectObject(memoryDc, dibSection);
            graphics = Graphics.FromHdc(memoryDc);
        } catch (Exception) {
            Dispose();
            throw;
        }
    }

    public int GetBitmapBuffer(byte[] Buf) {
        int result;
        // Copies the whole screen from the window DC into the memory DC. Because the DIB section
        // is selected there, the pixels land in bits. A zero return reports failure, Buf is left
        // untouched and 0 is returned.
        if (NativeMethods.GdiMethods.BitBlt(memoryDc, 0, 0, width, height, windowDc, 0, 0, 13369376) != 0) {
            if (includeCursor) {
                // Must run after the blit, or the blit would paint over the cursor. It draws
                // through graphics on the memory DC, so the cursor ends up in the same DIB bits.
                DrawCursor();
            }

            // SizeImage is never set in this class, so the ComputeStride result is the fallback.
            // The larger of that and width*height*3 is copied. For 1920x1080 that is 1920*1080*3 =
            // 6,220,800 bytes, and Buf must hold at least that many or Marshal.Copy throws.
            int size = bitmapInfo.Header.SizeImage;
            if (size == 0) {
                size = SampleGrabberSink.ComputeStride(bitmapInfo.Header.BitCount, bitmapInfo.Header.Width);
            }

            size = Math.Max(bitmapInfo.Header.Width * bitmapInfo.Header.Height * 3, size);
            Marshal.Copy(bits, Buf, 0, size);
            result = size;
        } else {
            result = 0;
        }

        return result;
    }

    private void DrawCursor() {
        // A fresh instance per call, so the Size set below always applies.
        CursorInfo cursorInfo = new CursorInfo();
        // Size has to be filled in before the call, as GetCursorInfo requires.
        cursorInfo.Size = Marshal.SizeOf(typeof(CursorInfo));
        // Nothing is drawn when the call fails or reports no cursor handle.
        if (NativeMethods.UserMethods.GetCursorInfo(cursorInfo) != 0 && cursorInfo.CursorHandle != IntPtr.Zero) {
            Cursor cursor = new Cursor(cursorInfo.CursorHandle);
            cursor.Draw(graphics, new Rectangle(cursorInfo.ScreenPosition.X, cursorInfo.ScreenPosition.Y, cursor.Size.Width, cursor.Size.Height));
            cursor.Dispose();
        }
    }

    public Bitmap GetBitmap() {
        Bitmap result;
        if (NativeMethods.GdiMethods.BitBlt(memoryDc, 0, 0, width, height, windowDc, 0, 0, 13369376) != 0) {
            if (includeCursor) {
                DrawCursor();
            }

            // FromHbitmap copies the pixels. The caller owns the returned Bitmap, while dibSection
            // stays owned by this instance.
            result = Image.FromHbitmap(dibSection);
        } else {
            result = null;
        }

        return result;
    }

    public Bitmap BitmapFromBuffer(byte[] Buf) {
        nint ppvBits = IntPtr.Zero;
        nint section = NativeMethods.GdiMethods.CreateDibSection(IntPtr.Zero, bitmapInfo, 0u, ref ppvBits, IntPtr.Zero, 0);
        Bitmap result;
        if (section != IntPtr.Zero) {
            try {
                int size = bitmapInfo.Header.SizeImage;
                if (size == 0) {
                    size = SampleGrabberSink.ComputeStride(bitmapInfo.Header.BitCount, bitmapInfo.Header.Width);
                }

                // Same size rule as GetBitmapBuffer, so Buf must be at least width*height*3 bytes
                // long.
                size = Math.Max(bitmapInfo.Header.Width * bitmapInfo.Header.Height * 3, size);
                Marshal.Copy(Buf, 0, ppvBits, size);
                result = Image.FromHbitmap(section);
            }
            finally {
                // FromHbitmap makes its own GDI+ copy, so the temporary section is deleted whether
                // or not the copy succeeded.
                NativeMethods.GdiMethods.DeleteObject(section);
            }
        } else {
            result = null;
        }

        return result;
    }

    public void Dispose() {
        // graphics is still null when construction fails before FromHdc, and Dispose may run
        // twice, so any exception here is swallowed.
        try {
            graphics.Dispose();
        } catch {
        }

        // Each handle is zeroed after release, so a second Dispose skips it. The order is: DIB
        // first, then the memory DC it was selected into, then the window DC.
        if (dibSection != IntPtr.Zero) {
            NativeMethods.GdiMethods.DeleteObject(dibSection);
            dibSection = IntPtr.Zero;
        }

        if (memoryDc != IntPtr.Zero) {
            NativeMethods.GdiMethods.DeleteDc(memoryDc);
            memoryDc = IntPtr.Zero;
        }

        if (windowDc != IntPtr.Zero) {
            NativeMethods.UserMethods.ReleaseWindowDc(IntPtr.Zero, windowDc);
            windowDc = IntPtr.Zero;
        }
    }
}
