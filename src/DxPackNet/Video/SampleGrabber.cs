/*
 * Wraps a DirectShow sample grabber as a filter node that passes each buffered sample to a managed
 * delegate and can turn the grabber's current frame into a Bitmap. SetOwner registers the node in
 * a GraphWindow's Sinks list. When the graph prepares its sinks, OnGraphConnected sets the
 * requested media type, adds the filter to the graph, and turns on buffering, continuous sampling
 * and buffer callbacks, after which the grabber calls BufferCB. m_isGrabberAdded is shared by
 * OnGraphConnected and SetOwner under a lock on the instance. It blocks a second add and is reset
 * when the owner changes.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using DxPackNet.Video;

/// <summary>
/// Kelas wrapper untuk Object SampleGrabber
/// </summary>
internal sealed class SampleGrabberSink : FilterNodeBase, ISampleGrabberCB
{
    /// <summary>
    /// Object ISampleGrabber dan IBaseFilter
    /// </summary>
    private ISampleGrabber sampleGrabber;
    /// <summary>
    /// The same COM object as sampleGrabber, seen through IBaseFilter. Dispose clears it, but the
    /// object is released only through sampleGrabber.
    /// </summary>
    private IBaseFilter m_IBaseFilter;
    
    /// <summary>
    /// MediaType dari objek SampleGrabber ini
    /// </summary>
    public readonly DxMediaType MediaType;
    
    /// <summary>
    /// Callback yang digunakan untuk menerima data buffer
    /// </summary>
    public SampleCallbackDelegate Callback;

    /// <summary>
    /// True from the graph add in OnGraphConnected until the next owner change. SetOwner uses it to
    /// decide whether the filter must also be removed from the old graph.
    /// </summary>
    private bool m_isGrabberAdded = false;
    
    /// <summary>
    /// Konstruktor
    /// Membuat objek SampleGrabber secara instance
    /// </summary>
    public SampleGrabberSink()
    {
        try
        {
            MediaType = new DxMediaType();
            // CreateComObject returns null instead of throwing when creation fails, so both fields
            // can be null after construction. The catch covers a failed cast to IBaseFilter.
            sampleGrabber = ComHelper.CreateComObject<ISampleGrabber>(MediaConstants.SampleGrabber);
            m_IBaseFilter = (IBaseFilter)sampleGrabber;
        }
        catch (Exception)
        {
            if (sampleGrabber != null)
            {
                Marshal.ReleaseComObject(sampleGrabber);
            }
            throw;
        }
    }
    
    /// <summary>
    /// Method yang membuat objek ISampleGrabber menjadi publik
    /// </summary>
    /// <returns></returns>
    public ISampleGrabber Methods()
    {
        return sampleGrabber;
    }

    /// <summary>
    /// Metode menambahkan objek SampleGrabber ke Graph dan mengatur beberapa fungsi
    /// </summary>
    public override void OnGraphConnected()
    {
        MediaTypeInfo amMediaType;
        int hr;

        lock (this)
        {
            amMediaType = new MediaTypeInfo();
            // The major type, subtype and format type are looked up from MediaType in the
            // MediaConstants tables.
            amMediaType.majortype = MediaConstants.MediaTypes[MediaType.MajorType];
            amMediaType.subtype = MediaConstants.SubTypes[MediaType.SubType];
            amMediaType.formattype = MediaConstants.FormatTypes[MediaType.FormatType];
            
            // Atur format direkomendasikan sample grabber
            hr = sampleGrabber.SetMediaType(amMediaType);
            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }

            // Cek jika grabber telah ditambahkan
            if (m_isGrabberAdded)
            {
                // Reached on a second call with no owner change in between. By this point
                // SetMediaType has already run again.
                throw new ApplicationException("DxPackNet:FilterGraphGrabber is already added");
            }

            ((IFilterHost)owner).Add(this, false);
            // Add is called with Render false, so the filter enters the graph without being added
            // to Sinks a second time, since SetOwner already registered it. The flag is set before
            // the grabber settings below, so a later failure still leaves the filter marked as
            // added.
            m_isGrabberAdded = true;
            // Each setting runs only if the previous one returned 0: buffering on, continuous
            // rather than one-shot sampling, then callback mode 1, which makes the grabber call
            // BufferCB.
            hr = sampleGrabber.SetBufferSamples(true);

            if (hr == 0)
            {
                hr = sampleGrabber.SetOneShot(false);
            }
            if (hr == 0)
            {
                hr = sampleGrabber.SetCallback(this, 1);
            }

            // Only negative results throw. A nonzero success code skips the remaining settings
            // without an error.
            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }
        }
    }

    /// <summary>
    /// Mengembalikan graph pemilik
    /// </summary>
    public override GraphWindow GetOwner()
    {
        return owner;
    }

    /// <summary>
    /// Mengatur graph pemilik
    /// </summary>
    public override void SetOwner(GraphWindow value)
    {
        lock (this)
        {
            // Setting the same owner again returns early and keeps the added flag as it is.
            if (value == owner)
                return;

            // If the filter is in the old owner's graph, it is removed from both the graph and
            // Sinks. Otherwise it is only dropped from Sinks.
            if ((m_isGrabberAdded) && (owner != null))
            {
                ((IFilterHost)owner).Remove(this);
            }
            else if (owner != null)
            {
                owner.Sinks.Remove(this);
            }

            owner = value;
            if (owner != null)
            {
                ((IFilterHost)owner).Register(this);
            }
            // Cleared on every owner change, so OnGraphConnected must run again to add the filter
            // to the new graph.
            m_isGrabberAdded = false;
        }
    }

    /// <summary>
    /// Fungsi untuk membersihkan resource
    /// </summary>
    public override void Dispose()
    {
        // The null check makes a second Dispose do nothing. Base cleanup runs before the COM
        // object is released.
        if (sampleGrabber != null)
        {
            base.Dispose();
            m_IBaseFilter = null;

            Marshal.ReleaseComObject(sampleGrabber);
            sampleGrabber = null;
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
    /// Method callback yang belum diimplementasi
    /// </summary>
    /// <param name="SampleTime"></param>
    /// <param name="Sample"></param>
    /// <returns></returns>
    public int SampleCB(double SampleTime, IMediaSample Sample)
    {
        // Returns 0 and does no work. OnGraphConnected selects BufferCB as the callback the
        // grabber calls.
        return 0;
    }

    /// <summary>
    /// Function digunakan untuk mengambil buffer data dari stream melalui callback
    /// </summary>
    public int BufferCB(double sampleTime, IntPtr buffer, int bufferLen)
    {
        int hr;
        // With no Callback set, the sample is answered with 0. Otherwise the delegate's result
        // goes back to the grabber.
        if (Callback != null)
        {
            hr = Callback.Invoke(sampleTime, buffer, bufferLen);
        }
        else
        {
            hr = 0;
        }

        return hr;
    }


    /// <summary>
    /// Convert video stream to Bitmap
    /// </summary>
    /// <param name="bufferArray">Buffer yang akan direferensi, atau null untuk buffer dari grabber</param>
    /// <param name="bufferLength">Panjang Buffer</param>
    /// <returns></returns>
    public System.Drawing.Bitmap GetBitmap(byte[] bufferArray, int bufferLength)
    {
        MediaTypeInfo amMediaType = new MediaTypeInfo();
        // The format is read from the grabber's connected media type, so this needs the grabber's
        // pins to be connected.
        int hr = this.Methods().GetConnectedMediaType(amMediaType);
        IntPtr ptrImg;
        IntPtr hBitmap;
        Bitmap bitmap;

        if (hr < 0)
        {
            throw new ApplicationException(" SampleGrabber->GetConnectType() failed, Error = " + hr);
        }

        // Format Image
        if (amMediaType.majortype.Equals(MediaConstants.MediaTypeVideo))
        {
            bool isOk = false;
            BitmapInfoHeader bmi = default(BitmapInfoHeader);
            ptrImg = IntPtr.Zero;
            hBitmap = IntPtr.Zero;

            try
            {
                // Only VideoInfo and VideoInfo2 format blocks of exactly the expected size are
                // read. Any other format or size returns null.
                if (amMediaType.formattype.Equals(MediaConstants.FormatVideoInfo))
                {
                    if (amMediaType.formatSize == Marshal.SizeOf(typeof(VideoInfoHeader)))
                    {
                        VideoInfoHeader info = Marshal.PtrToStructure(amMediaType.ptrFormatType, typeof(VideoInfoHeader)) as VideoInfoHeader;
                        bmi = info.BitmapInfo;
                        isOk = true;
                    }
                }
                else if (amMediaType.formattype.Equals(MediaConstants.FormatVideoInfo2))
                {
                    if (amMediaType.formatSize == Marshal.SizeOf(typeof(VideoInfoHeader2)))
                    {
                        VideoInfoHeader2 info = Marshal.PtrToStructure(amMediaType.ptrFormatType, typeof(VideoInfoHeader2)) as VideoInfoHeader2;
                        bmi = info.BitmapInfo;
                        isOk = true;
                    }
                }
                
                // Proses
                if (!isOk) { return null; }

                BitmapInfo bitmapInfo = new BitmapInfo();
                bitmapInfo.Header = bmi;
                // The DIB section allocates the pixel memory and returns its address in ptrImg. If
                // either the handle or the pointer is missing, the method returns null.
                hBitmap = NativeMethods.GdiMethods.CreateDibSection.Invoke(IntPtr.Zero, bitmapInfo, 0u, ref ptrImg, IntPtr.Zero, 0);

                if (hBitmap == IntPtr.Zero)
                {
                    return null;
                }

                if (ptrImg == IntPtr.Zero)
                {
                    return null;
                }

                // SizeImage can be 0, so the size is rebuilt from stride, height and planes. For
                // 640x480 at 24 bits with one plane, that is 1920 x 480 x 1 = 921600 bytes.
                int lnBuffer = bmi.SizeImage;
                if (lnBuffer == 0)
                {
                    lnBuffer = ComputeStride(bmi.BitCount, bmi.Width) * bmi.Height * bmi.Planes;
                }

                if (bufferArray == null)
                {
                    // With no array given, this first call passes a null pointer to learn the
                    // sample size. The size is then capped at the DIB size, and the second call
                    // copies that many bytes straight into the DIB memory.
                    hr = Methods().GetCurrentBuffer(ref bufferLength, IntPtr.Zero);
                    if (hr != 0)
                    {
                        throw new ApplicationException("Failed to read sample buffer, Error = " + hr);
                    }

                    if (bufferLength <= 0)
                    {
                        return null;
                    }

                    if (bufferLength > lnBuffer)
                    {
                        bufferLength = lnBuffer;
                    }

                    int copyLength = bufferLength;
                    hr = Methods().GetCurrentBuffer(ref copyLength, ptrImg);
                    if (hr != 0)
                    {
                        throw new ApplicationException("Failed to read sample buffer, Error = " + hr);
                    }
                }
                else
                {
                    // A caller's array is capped at the DIB size as well, so at most lnBuffer
                    // bytes are written to ptrImg.
                    if (bufferLength > lnBuffer)
                    {
                        bufferLength = lnBuffer;
                    }

                    Marshal.Copy(bufferArray, 0, ptrImg, bufferLength);
                }

                // FromHbitmap builds its own copy of the pixels, which lets the finally block
                // delete the GDI bitmap on every path, including the early null returns.
                bitmap = Image.FromHbitmap(hBitmap);
                return bitmap;
            }
            finally
            {
                if (hBitmap != IntPtr.Zero)
                {
                    NativeMethods.GdiMethods.DeleteObject.Invoke(hBitmap);
                }
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Method pembantu untuk menghitung lebar baris image bitmap
    /// </summary>
    /// <param name="bitCount">Bit Per Pixel </param>
    /// <param name="width">Lebar image</param>
    /// <returns>Mengembalikan lebar baris dalam byte</returns>
    public static int ComputeStride(int bitCount, int width)
    {
        // A 15-bit row is sized as if each pixel took 16 bits.
        if (bitCount == 15)
        {
            bitCount = 16; //format pixel yg di tuju
        }

        // Rows are rounded up to a multiple of 4 bytes. For 24 bits and width 641: 15384 bits plus
        // 31 gives 15415, divided by 32 gives 481, and times 4 gives 1924 bytes.
        return (bitCount * width + 31) / 32 * 4;
    }
}
