using System;
using System.Collections.Generic;

namespace DxPackNet.Video
{
    /// <summary>
    /// CLSID, GUID dan konstanta DirectShow
    /// </summary>
    internal static class MediaConstants
    {
        /// <summary>
        /// The WMAsfWriter value below repeats the Guid on the WMAsfWriter coclass, and the two
        /// must stay equal.
        /// </summary>
        public static readonly Guid FilterGraph = new Guid("e436ebb3-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid CaptureGraphBuilder2 = new Guid("BF87B6E1-8C27-11d0-B3F0-00AA003761C5");
        public static readonly Guid SystemDeviceEnum = new Guid("62BE5D10-60EB-11d0-BD3B-00A0C911CE86");
        public static readonly Guid SampleGrabber = new Guid("C1F400A0-3F08-11d3-9F0B-006008039E37");

        /// <summary>
        /// CLSID filter WM ASF Writer
        /// </summary>
        public static readonly Guid WMAsfWriter = new Guid("7c23220e-55bb-11d3-8b16-00c04fb6bd3d");

        /// <summary>
        /// Other success HRESULTs are positive, so an equality test against S_OK treats them as
        /// failures.
        /// </summary>
        public const int S_OK = 0;

        public static readonly Guid MediaTypeVideo = new Guid("73646976-0000-0010-8000-00AA00389B71");
        public static readonly Guid FormatVideoInfo = new Guid("05589f80-c356-11ce-bf01-00aa0055595a");
        public static readonly Guid FormatVideoInfo2 = new Guid("f72a76A0-eb0a-11d0-ace4-0000c0cc16ba");

        /// <summary>
        /// Reading through the indexer with a value that has no entry throws KeyNotFoundException.
        /// DxMediaTypeEnum.None, for example, has no entry in MediaTypes.
        /// </summary>
        public static readonly Dictionary<DxPinCategoryEnum, Guid> PinCategories = new Dictionary<DxPinCategoryEnum, Guid>
        {
            { DxPinCategoryEnum.Capture, new Guid("fb6c4281-0353-11d1-905f-0000c0cc16ba") },
            { DxPinCategoryEnum.Preview, new Guid("fb6c4282-0353-11d1-905f-0000c0cc16ba") }
        };

        public static readonly Dictionary<DxMediaTypeEnum, Guid> MediaTypes = new Dictionary<DxMediaTypeEnum, Guid>
        {
            { DxMediaTypeEnum.Video, MediaTypeVideo }
        };

        public static readonly Dictionary<DxMediaSubTypeEnum, Guid> SubTypes = new Dictionary<DxMediaSubTypeEnum, Guid>
        {
            { DxMediaSubTypeEnum.RGB24, new Guid("e436eb7d-524f-11ce-9f53-0020af0ba770") }
        };

        public static readonly Dictionary<DxFormatTypeEnum, Guid> FormatTypes = new Dictionary<DxFormatTypeEnum, Guid>
        {
            { DxFormatTypeEnum.VideoInfo, FormatVideoInfo },
            { DxFormatTypeEnum.VideoInfo2, FormatVideoInfo2 }
        };

        /// <summary>
        /// Profile sistem Windows Media, urut sesuai MediaTypeIndex
        /// </summary>
        public static readonly Guid[] CategoryList =
        {
            new Guid("FEEDBCDF-3FAC-4c93-AC0D-47941EC72C0B"),
            new Guid("AEE16DFA-2C14-4a2f-AD3F-A3034031784F"),
            new Guid("D66920C4-C21F-4ec8-A0B4-95CF2BD57FC4"),
            new Guid("5BDB5A0E-979E-47d3-9596-73B386392A55"),
            new Guid("D8722C69-2419-4b36-B4E0-6E17B60564E5"),
            new Guid("3DF678D9-1352-4186-BBF8-74F0C19B6AE2"),
            new Guid("254E8A96-2612-405c-8039-F0BF725CED7D"),
            new Guid("A2E300B4-C2D4-4fc0-B5DD-ECBD948DC0DF"),
            new Guid("BBC75500-33D2-4466-B86B-122B201CC9AE"),
            new Guid("29B00C2B-09A9-48bd-AD09-CDAE117D1DA7"),
            new Guid("74D01102-E71A-4820-8F0D-13D2EC1E4872"),
            new Guid("C8C2985F-E5D9-4538-9E23-9B21BF78F745"),
            new Guid("931D1BEE-617A-4bcd-9905-CCD0786683EE"),
            new Guid("9227C692-AE62-4f72-A7EA-736062D0E21E"),
            new Guid("EC298949-639B-45e2-96FD-4AB32D5919C2")
        };
    }

    /// <summary>
    /// Tipe media yang diminta dari sample grabber
    /// </summary>
    internal sealed class DxMediaType
    {
        /// <summary>
        /// Each default has an entry in the MediaConstants maps, so a fresh DxMediaType resolves
        /// without a missing key.
        /// </summary>
        public DxMediaTypeEnum MajorType = DxMediaTypeEnum.Video;
        public DxMediaSubTypeEnum SubType = DxMediaSubTypeEnum.RGB24;
        public DxFormatTypeEnum FormatType = DxFormatTypeEnum.VideoInfo;
    }

    /// <summary>
    /// Callback penerima buffer dari sample grabber
    /// </summary>
    internal delegate int SampleCallbackDelegate(double sampleTime, IntPtr buffer, int bufferLen);

    /// <summary>
    /// Filter yang dirangkai di graph
    /// </summary>
    internal interface IFilterNode : IDisposable
    {
        void OnGraphConnected();
    }

    /// <summary>
    /// Pemilik filter-filter graph
    /// </summary>
    internal interface IFilterHost
    {
        int Add(FilterNodeBase Filter);

        int Add(FilterNodeBase Filter, bool Render);

        int Remove(FilterNodeBase Filter);

        void Register(IFilterNode Node);
    }
}
