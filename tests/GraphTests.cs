using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DxPackNet.Video;
using Xunit;

namespace DxPackNet.Tests
{
    /// <summary>
    /// Graph DirectShow milik test: mencatat filter yang ditambahkan beserta namanya
    /// </summary>
    internal sealed class TestGraph : IGraphBuilder
    {
        /// <summary>
        /// Names and filters stay parallel by index, so RemoveFilter drops both at the same
        /// position.
        /// </summary>
        public readonly List<string> Names = new List<string>();
        private readonly List<IBaseFilter> filters = new List<IBaseFilter>();

        public int AddFilter(IBaseFilter pFilter, string pName)
        {
            filters.Add(pFilter);
            Names.Add(pName);
            return 0;
        }

        public int RemoveFilter(IBaseFilter pFilter)
        {
            // An unknown filter is ignored and still returns 0. TestFilter hands over null, so
            // IndexOf(null) matches the first null entry.
            int index = filters.IndexOf(pFilter);
            if (index >= 0)
            {
                filters.RemoveAt(index);
                Names.RemoveAt(index);
            }
            return 0;
        }

        /// <summary>
        /// Unused members throw, so a test fails loudly if graph code starts calling them.
        /// </summary>
        public int EnumFilters(out IntPtr ppEnum) => throw new NotSupportedException();
        public int FindFilterByName(string pName, out IBaseFilter ppFilter) => throw new NotSupportedException();
        public int ConnectDirect(IPin ppinOut, IPin ppinIn, MediaTypeInfo pmt) => throw new NotSupportedException();
        public int Reconnect(IPin ppin) => throw new NotSupportedException();
        public int Disconnect(IPin ppin) => throw new NotSupportedException();
        public int SetDefaultSyncSource() => throw new NotSupportedException();
        public int Connect(IPin ppinOut, IPin ppinIn) => throw new NotSupportedException();
    }

    /// <summary>
    /// Filter milik test, tanpa objek DirectShow
    /// </summary>
    internal sealed class TestFilter : FilterNodeBase
    {
        public bool Disposed;

        public override IBaseFilter GetFilter()
        {
            // There is no DirectShow object, so the graph receives null for this filter.
            return null;
        }

        public override void Dispose()
        {
            Disposed = true;
            base.Dispose();
        }
    }

    public class GraphTests
    {
        [Fact]
        public void FilterJoinsTheGraphWindowThatOwnsItAndLeavesIt()
        {
            GraphWindow first = new GraphWindow();
            GraphWindow second = new GraphWindow();
            TestGraph firstGraph = new TestGraph();
            TestGraph secondGraph = new TestGraph();
            first.GraphBuilder = firstGraph;
            second.GraphBuilder = secondGraph;
            TestFilter filter = new TestFilter();
            filter.SetName("Kamera");
            try
            {
                // SetOwner puts the filter into the owner's Sinks and into its graph under the
                // filter's name.
                filter.SetOwner(first);
                Assert.Equal(new IFilterNode[] { filter }, first.Sinks);
                Assert.Equal(new[] { "Kamera" }, firstGraph.Names);

                // Moving to another owner removes the filter from the first window and graph
                // before adding it to the second.
                filter.SetOwner(second);
                Assert.Empty(first.Sinks);
                Assert.Empty(firstGraph.Names);
                Assert.Equal(new IFilterNode[] { filter }, second.Sinks);
                Assert.Equal(new[] { "Kamera" }, secondGraph.Names);

                // Dispose detaches the filter from its owner and clears the owner.
                filter.Dispose();
                Assert.Empty(second.Sinks);
                Assert.Empty(secondGraph.Names);
                Assert.Null(filter.GetOwner());

                SampleGrabberSink sink = new SampleGrabberSink();
                sink.SetOwner(first);
                // SetOwner(null) detaches the sink without needing another window.
                sink.SetOwner(null);
                Assert.Null(sink.GetOwner());
                Assert.Empty(first.Sinks);
            }
            finally
            {
                first.GraphBuilder = null;
                second.GraphBuilder = null;
                first.Dispose();
                second.Dispose();
            }
        }

        [Fact]
        public void FinalizedGraphWindowLeavesItsFiltersAlone()
        {
            TestFilter filter = new TestFilter();
            // The window holding the filter becomes unreachable, and its finalizer must not
            // dispose the filter.
            AbandonGraphWindowWith(filter);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.False(filter.Disposed);
        }

        /// <summary>
        /// NoInlining keeps the GraphWindow local to this frame, so it is unreachable once the call
        /// returns and the collection can finalize it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AbandonGraphWindowWith(TestFilter filter)
        {
            new GraphWindow().Sinks.Add(filter);
        }

        [Fact]
        public void BufferCBHandsTheSampleToTheCallback()
        {
            SampleGrabberSink sink = new SampleGrabberSink();
            IntPtr buffer = new IntPtr(0x1000);
            // Without a Callback, BufferCB returns 0.
            Assert.Equal(0, sink.BufferCB(0.5, buffer, 12));

            double seenTime = 0;
            IntPtr seenBuffer = IntPtr.Zero;
            int seenLength = 0;
            sink.Callback = (time, data, length) =>
            {
                seenTime = time;
                seenBuffer = data;
                seenLength = length;
                return 7;
            };

            // With a Callback, the time, pointer and length are forwarded and its return value
            // comes back.
            Assert.Equal(7, sink.BufferCB(0.5, buffer, 12));
            Assert.Equal(0.5, seenTime);
            Assert.Equal(buffer, seenBuffer);
            Assert.Equal(12, seenLength);
        }

        [Fact]
        public void ComputeStridePadsRowsToFourBytesAndCounts15BitsAs16()
        {
            // 24 bits times 3 pixels is 9 bytes, padded to 12. 15 bits counts as 16, so 17 pixels
            // take 34 bytes, padded to 36.
            Assert.Equal(12, SampleGrabberSink.ComputeStride(24, 3));
            Assert.Equal(36, SampleGrabberSink.ComputeStride(15, 17));
            Assert.Equal(SampleGrabberSink.ComputeStride(16, 17), SampleGrabberSink.ComputeStride(15, 17));
        }

        [Fact]
        public void GetCategoryNameGivesTheProfileIndex()
        {
            // BBC75500 is entry 8 of CategoryList, which is V80_256Video. An unlisted GUID gives
            // Unknown.
            Assert.Equal(MediaTypeIndex.V80_256Video, ComHelper.GetCategoryName(new Guid("BBC75500-33D2-4466-B86B-122B201CC9AE")));
            Assert.Equal(MediaTypeIndex.Unknown, ComHelper.GetCategoryName(Guid.NewGuid()));
        }
    }
}
