/*
 * Static COM helpers for building a DirectShow capture graph. Objects are created either through
 * Activator from a CLSID or through CoCreateInstance and then wrapped as a managed COM object, and
 * a device name is read from a moniker's property bag. Pins are walked one at a time with
 * IEnumPins. FindPin, FindPinByDirection and GetPins hand pins back to the caller, who owns them,
 * and each of them releases the enumerator it opens before returning. ConnectFilters takes one pin
 * from the source through FindPin, then tries each output pin of the target in turn through
 * IGraphBuilder.Connect, and turns failures into ApplicationException.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DxPackNet.Video;



/// <summary>
/// Method collect untuk circuit sumber video
/// </summary>
internal static partial class ComHelper
{
    /// <summary>
    /// Membuat objek CoClass
    /// </summary>
    [DllImport("ole32.dll", EntryPoint = "CoCreateInstance")]
    public static extern int CoCreateInstance(ref Guid pRclsid, IntPtr pUnkOuter, ClassContext dwClsContext, ref Guid pRiid, out IntPtr ppv);

    /// <summary>
    /// Index untuk kondisi tidak ditemukan
    /// </summary>
    public static readonly int InvalidIndex = -1;

    /// <summary>
    /// Kode untuk success state
    /// </summary>
    public static readonly int StatusOk = 0;

    /// <summary>
    /// Mengembalikan nama dari moniker
    /// </summary>
    /// <param name="moniker">Objek moniker</param>
    /// <returns>Nama Moniker</returns>
    public static string GetFriendlyName(System.Runtime.InteropServices.ComTypes.IMoniker moniker)
    {
        object objBag = null;
        IPropertyBag propertyBag = null;
        Guid iGuid;

        string name;

        try
        {
            // Binds the moniker to its property storage rather than to the device object, so no
            // filter is created just to read the name.
            iGuid = typeof(IPropertyBag).GUID;
            moniker.BindToStorage(null, null, ref iGuid, out objBag);
            propertyBag = (IPropertyBag)objBag;

            // Read fills objResult with the stored value. Any nonzero result is thrown here and
            // then caught below, so the method returns null instead of failing.
            object objResult = string.Empty;
            int retval = propertyBag.Read("FriendlyName", ref objResult, IntPtr.Zero);
            if (retval != 0)
            {
                Marshal.ThrowExceptionForHR(retval);
            }

            // A value that is not a string, or an empty string, also yields null, so callers get
            // either a non-empty name or null.
            name = objResult as string;
            if ((name == null) || (name.Length < 1))
            {
                return null;
            }

            return name;
        }
        catch
        {
            return null;
        }
        finally
        {
            // propertyBag is the same wrapper as objBag, so only objBag is released, and only
            // once.
            propertyBag = null;
            if (objBag != null)
            {
                Marshal.ReleaseComObject(objBag);
                objBag = null;
            }
        }
    }

    /// <summary>
    /// Reference untuk create DirectShow Object
    /// </summary>
    /// <typeparam name="T">Parameter</typeparam>
    /// <param name="aguid">Guid class</param>
    /// <returns></returns>
    public static T CreateComObject<T>(Guid aguid)
    {
        object obj = null;
        
        // Any exception in these steps, including a failed cast to T, is swallowed and default(T)
        // is returned instead, which is null for interface types. Callers must check the result
        // for null.
        try
        {
            Type dxType = Type.GetTypeFromCLSID(aguid);
            obj = Activator.CreateInstance(dxType);

            if (obj == null)
            {
                throw new ApplicationException("Failed creating instance for " + aguid.ToString());
            }

            return (T)obj;
        }
        catch (Exception)
        {
            // An object that was created but could not be cast to T is released here, so its COM
            // instance is not kept alive.
            if (obj != null)
            {
                Marshal.ReleaseComObject(obj);
                obj = null;
            }

            return default(T);
        }
    }

    /// <summary>
    /// Membuat DirectShow Object baru
    /// </summary>
    /// <param name="rclsid">Guid class factory</param>
    /// <param name="riid">Param Guid Identitas Interface</param>
    /// <returns></returns>
    public static object CreateComObjectUntyped(ref Guid rclsid, ref Guid riid)
    {
        IntPtr pUnk;
        int Hr;

        // Asks an in-process server or in-process handler for riid. A failing HRESULT is thrown as
        // the matching exception.
        Hr = CoCreateInstance(ref rclsid, IntPtr.Zero, ClassContext.InprocServer | ClassContext.InprocHandler, ref riid, out pUnk);

        if ((Hr != 0) || (pUnk == IntPtr.Zero))
        {
            Marshal.ThrowExceptionForHR(Hr);
        }

        try
        {
            // The IUnknown query only checks that the returned pointer answers as a COM object.
            // Its extra reference is released at once, and the wrapper is built from pUnk itself.
            Guid iUnknown = new Guid("00000000-0000-0000-C000-000000000046");
            IntPtr ppv;

            Hr = Marshal.QueryInterface(pUnk, ref iUnknown, out ppv);
            if (ppv != IntPtr.Zero)
            {
                Marshal.Release(ppv);
                return System.Runtime.Remoting.Services.EnterpriseServicesHelper.WrapIUnknownWithComObject(pUnk);
            }

            return null;
        }
        finally
        {
            // Releases the reference CoCreateInstance returned, on every path through the try,
            // including after the wrapper is built.
            Hr = Marshal.Release(pUnk);
        }
    }

    /// <summary>
    /// Mengecek apakah Guid category tersedia
    /// </summary>
    /// <param name="guid">Guid Category</param>
    /// <returns>Index category atau nilai tidak ditemukan</returns>
    public static MediaTypeIndex GetCategoryName(Guid guid)
    {
        // Linear search of CategoryList: the position of the first equal Guid becomes the
        // MediaTypeIndex value, so the enum order must match the list order. A Guid found at
        // position 2 returns (MediaTypeIndex)2.
        int guidIndex = 0;
        for (guidIndex = 0; guidIndex < MediaConstants.CategoryList.Length; guidIndex++)
        {
            // check the guid
            if (MediaConstants.CategoryList[guidIndex].Equals(guid))
                return (MediaTypeIndex)guidIndex;
        }

        // Returned when no entry matches, including when the list is empty.
        return MediaTypeIndex.Unknown;
    }

    /// <summary>
    /// Mengambil semua pin dari filter
    /// </summary>
    /// <param name="filter">Objek IBaseFilter</param>
    /// <returns>List objek IPin</returns>
    public static List<IPin> GetPins(IBaseFilter filter)
    {
        int hr;
        IEnumPins enumPin;
        IPin[] pins;
        int iFetched;

        // Returns null, not an empty list, when the enumerator cannot be created or the filter has
        // no pins.
        hr = filter.EnumPins(out enumPin);
        if ((hr < 0) || (enumPin == null))
            return null;

        // One array slot is reused for each Next call. Each fetched pin moves into pinList and the
        // slot is cleared, so the finally block only releases a pin that never reached the list.
        pins = new IPin[1];
        try
        {
            List<IPin> pinList = new List<IPin>();
            while (true)
            {
                hr = enumPin.Next(1, pins, out iFetched);
                if ((hr != 0) || (pins[0] == null))
                    break;

                pinList.Add(pins[0]);
                pins[0] = null;
                if (hr != 0)
                    break;
            }

            if (pinList.Count > 0)
                return pinList;

            return null;
        }
        finally
        {
            if (pins[0] != null)
            {
                Marshal.ReleaseComObject(pins[0]);
            }
            pins[0] = null;
            // The enumerator is released on every path through the try. The pins in the returned
            // list stay referenced and belong to the caller.
            Marshal.ReleaseComObject(enumPin);
            enumPin = null;
        }
    }

    /// <summary>
    /// Metode untuk mendapatkan pin yang belum tersambung dengan direction
    /// yang ditentukan dan pin index pada direction tersebut
    /// </summary>
    /// <param name="filter">Object IBaseFilter</param>
    /// <param name="pinDx">Direction pin yang dicari</param>
    /// <param name="index">Pin index yang dicari</param>
    /// <param name="pin">Object IPin</param>
    /// <returns>Kode hasil</returns>
    public static int FindPin(IBaseFilter filter, PinDirection pinDx, int index, out IPin pin)
    {
        pin = null;

        int hr;
        IEnumPins enumPin;
        // When EnumPins fails or gives no enumerator, its HRESULT is returned and pin stays null.
        hr = filter.EnumPins(out enumPin);
        if ((hr < 0) || (enumPin == null))
        {
            return hr;
        }
        try
        {
            // index counts only the unconnected pins of the requested direction. With free input
            // pins A then B, index 1 skips A (index drops to 0) and returns B.
            IPin[] iPins = new IPin[1];
            do
            {
                int iFetched;
                hr = enumPin.Next(1, iPins, out iFetched);
                
                // Next returns a nonzero code once the pins run out, and that code becomes the
                // return value. Callers must treat any nonzero result as not found, not just
                // negative ones.
                if ((hr != 0) || (iPins[0] == null))
                    break;

                PinDirection direction;
                // If QueryDirection fails, its HRESULT ends the loop after this pin is released,
                // and that HRESULT is returned.
                hr = iPins[0].QueryDirection(out direction);

                if ((hr == 0) && (direction == pinDx))
                {
                    IPin connected = null;
                    // A nonzero result from ConnectedTo means the pin has no peer and is free.
                    if (iPins[0].ConnectedTo(out connected) != 0)
                    {
                        if (index == 0)
                        {
                            // Ownership of the pin passes to the caller. hr still holds the 0 from
                            // QueryDirection, so the method returns 0.
                            pin = iPins[0];
                            iPins[0] = null;
                            break;
                        }
                        index--;
                    }

                    // For a connected pin, the peer reference that ConnectedTo returned is
                    // released before moving on.
                    if (connected != null)
                    {
                        Marshal.ReleaseComObject(connected);
                    }
                }
                Marshal.ReleaseComObject(iPins[0]);
                iPins[0] = null;
            } while (hr == 0);

            return hr;  
        }
        finally
        {
            Marshal.ReleaseComObject(enumPin);
            enumPin = null;
        }
    }

    /// <summary>
    /// Sama dengan FindPin tapi tanpa memeriksa apakah pin sudah tersambung
    /// </summary>
    /// <param name="filter">Object IBaseFilter</param>
    /// <param name="pinDx">Direction pin yang dicari</param>
    /// <param name="index">Pin index yang dicari</param>
    /// <param name="pin">Object IPin</param>
    /// <returns>Kode hasil</returns>
    public static int FindPinByDirection(IBaseFilter filter, PinDirection pinDx, int index, out IPin pin)
    {
        pin = null;

        int hr;
        IEnumPins enumPin;
        hr = filter.EnumPins(out enumPin);
        if ((hr < 0) || (enumPin == null))
        {
            return hr;
        }

        try
        {
            IPin[] iPins = new IPin[1];

            do
            {
                int iFetched;
                hr = enumPin.Next(1, iPins, out iFetched);
                if ((hr != 0) || (iPins[0] == null))
                    break;

                PinDirection direction;
                hr = iPins[0].QueryDirection(out direction);

                // Unlike FindPin, connected pins count as well, so index selects the nth pin of
                // this direction in enumeration order. The pin is returned with hr 0 and belongs
                // to the caller.
                if ((hr == 0) && (direction == pinDx))
                {
                    if (index == 0)
                    {
                        pin = iPins[0];
                        iPins[0] = null;
                        return hr;
                    }
                    index--;
                }
                Marshal.ReleaseComObject(iPins[0]);
                iPins[0] = null;
            } while (hr == 0);

            // Reached when the pins run out or QueryDirection fails. The nonzero code is returned
            // with pin still null.
            return hr;  
        }
        finally
        {
            Marshal.ReleaseComObject(enumPin);
            enumPin = null;
        }
    }

    /// <summary>
    /// Menyambungkan filter-filter yang disertakan
    /// </summary>
    public static void ConnectFilters(IGraphBuilder graph, IBaseFilter source, IBaseFilter target)
    {
        IPin pOut = null;
        // Takes the first unconnected input pin of source. A nonzero result or a missing pin
        // throws before any enumerator is opened on target.
        int hr = FindPin(source, PinDirection.Input, 0, out pOut);
        if ((hr != 0) || (pOut == null))
        {
            throw new ApplicationException("Failed finding output pin for filter A, Error = " + hr);
        }

        IEnumPins enumPin = null;
        IPin[] iPins = new IPin[1];
        try
        {
            hr = target.EnumPins(out enumPin);
            if ((hr != 0) || (enumPin == null))
            {
                throw new ApplicationException("Failed creating enumerator, Error = " + hr);
            }

            int i;
            // Walks the target's pins in order and passes only output pins to Connect, with the
            // source pin as the second argument. The first call that returns 0 ends the loop.
            while ((hr = enumPin.Next(1, iPins, out i)) == 0)
            {
                if (iPins[0] == null)
                    break;

                PinDirection dir;
                iPins[0].QueryDirection(out dir);
                if (dir == PinDirection.Output)
                {
                    hr = graph.Connect(iPins[0], pOut);
                    if (hr == 0)
                        break;

                    // These HRESULTs throw at once with a named message. Any other failure
                    // releases the pin and moves on to the next pin.
                    switch ((uint)hr)
                    {
                        case 0x00040242:
                            throw new ApplicationException("V_PIN_CANT_CONNECT");
                        
                        case 0x80004004:
                            throw new ApplicationException("V_PIN_MATCH_TYPE");

                        case 0x80040217:
                            throw new ApplicationException("V_PIN_NO_MATCH");

                        case 0x80004003:
                            throw new ApplicationException("V_PIN_WRONG_OBJECT");

                        case 0x8004025F:
                            throw new ApplicationException("V_PIN_WRONG_DIRECTION");

                        default:
                            break;
                    }
                }

                Marshal.ReleaseComObject(iPins[0]);
                iPins[0] = null;
            }

            // If the enumerator ran out without a successful Connect, hr holds the nonzero end
            // code from Next, and the connection is reported as failed.
            if (hr != 0)
            {
                throw new ApplicationException("Failed connecting filters, Error = " + hr);
            }
        }
        finally
        {
            // Releases the source pin, the enumerator and any pin still held after a break or a
            // throw, on every exit.
            if (pOut != null)
                Marshal.ReleaseComObject(pOut);
            pOut = null;

            if (enumPin != null)
                Marshal.ReleaseComObject(enumPin);
            enumPin = null;

            if (iPins[0] != null)
                Marshal.ReleaseComObject(iPins[0]);
            iPins[0] = null;
        }
    }

}
