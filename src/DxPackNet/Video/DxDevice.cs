/*
 * Lists the DirectShow devices of one category through the system device enumerator and wraps each
 * device moniker, with its friendly name, in a VideoDevice collected in a DxList. Each VideoDevice
 * owns its moniker and releases it in Dispose. If anything fails during enumeration, the devices
 * gathered so far are disposed and null is returned. The enumerator objects, and any moniker not
 * yet handed to a device, are released in finally on every path.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using DxPackNet;
using DxPackNet.Video;

/// <summary>
/// Kelas VideoDevice untuk komputasi video DirectShow
/// </summary>
[ComVisible(false)]
internal sealed class VideoDevice : IDisposable, IDxDevice
{
    public string FriendlyName;
    public IMoniker Moniker;

    public void Dispose()
    {
        if (Moniker != null)
        {
            Marshal.ReleaseComObject(Moniker);
        }
    }

    /// <summary>
    /// Metode statis untuk menampilkan list device untuk device CategoryGuid tertentu
    /// </summary>
    /// <param name="CategoryGuid">Guid kategori device yang akan dicari</param>
    /// <returns>Mengembalikan null jika tidak ada device, atau list object yang mengandung Moniker untuk device yang bersangkutan</returns>
    public static DxList<VideoDevice> EnumerateDevices(Guid CategoryGuid)
    {
        DxList<VideoDevice> listResult = new DxList<VideoDevice>();
        ICreateDevEnum pCreateDevEnum = null;
        IEnumMoniker ppEnumMoniker1 = null;
        IMoniker[] m_aMoniker = new IMoniker[1];

        try
        {
            pCreateDevEnum = ComHelper.CreateComObject<ICreateDevEnum>(MediaConstants.SystemDeviceEnum);
            // Any result other than S_OK throws, and the catch below turns that into a null
            // return, so a category with no devices yields null rather than an empty list.
            int Hr = pCreateDevEnum.CreateClassEnumerator(ref CategoryGuid, out ppEnumMoniker1, 0);

            if (Hr != MediaConstants.S_OK)
            {
                // no item
                throw new NotSupportedException("DxPackNet:BeginAllDeviceSearch:NoItemFound");
            }

            // Each Next call fetches at most one moniker into the one-slot array, and the loop
            // ends on a non-S_OK result or an empty slot.
            while (ppEnumMoniker1.Next(1, m_aMoniker, IntPtr.Zero) == MediaConstants.S_OK && m_aMoniker[0] != null)
            {
                VideoDevice dxDevice = new VideoDevice();
                dxDevice.FriendlyName = ComHelper.GetFriendlyName(m_aMoniker[0]);
                dxDevice.Moniker = m_aMoniker[0];
                // Clearing the slot hands ownership of the moniker to the device, so the finally
                // block does not release a moniker that the returned list still uses.
                m_aMoniker[0] = null;
                listResult.Add(dxDevice);
            }

            return listResult;
        }
        catch (Exception)
        {
            foreach (VideoDevice dev in listResult)
            {
                dev.Dispose();
            }
            return null;
        }
        finally
        {
            if (pCreateDevEnum != null)
            {
                Marshal.ReleaseComObject(pCreateDevEnum);
                pCreateDevEnum = null;
            }

            // This releases a moniker that was fetched but never handed to a device, for example
            // when GetFriendlyName threw.
            if (m_aMoniker[0] != null)
            {
                Marshal.ReleaseComObject(m_aMoniker[0]);
                m_aMoniker[0] = null;
            }

            if (ppEnumMoniker1 != null)
            {
                Marshal.ReleaseComObject(ppEnumMoniker1);
                ppEnumMoniker1 = null;
            }
        }
    }

    /// <summary>
    /// Properti publik dari device
    /// </summary>
    public string DeviceName
    {
        get { return FriendlyName; }
    }

}
