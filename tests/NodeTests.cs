/*
 * Tests the experimental and buffering nodes: blocking nodes that hold or pace frames, the async
 * writer, nodes that inject data under a purpose guid, and filter and renderer nodes. A filter or
 * renderer node given a nil guid throws on its calls. Each graph comes from Mvx.Graph, so the
 * tested node sits between the file reader and the access node.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Mvx2API;
using Mvx2API.Experimental;
using Mvx2BasicIO;
using Xunit;

public class NodeTests
{
    [Fact]
    public void ManualBlockNodeDropsPastItsBufferAndPassesOldestOnPull()
    {
        var access = new FrameAccessGraphNode();
        // With room for 2 frames and the block node before the access node, frames 0 and 1 are
        // buffered and frame 2 has no room.
        var block = new BlockManualGraphNode(2);
        var runner = new ManualSequentialGraphRunner(Mvx.Graph(Mvx.File(Mvx.ThreeFrames), access, block));
        while (runner.ProcessNextFrame()) { }
        // Three frames into a buffer of two leaves one dropped.
        Assert.Equal(1ul, block.GetDroppedFramesCount());
        // Nothing has left the block node yet, so the access node has seen no frame.
        Assert.Null(access.GetRecentProcessedFrame());

        // Each pull passes the oldest buffered frame on to the access node: 0, then 1.
        block.PullNextProcessedFrame();
        Assert.Equal(0, Mvx.Number(access.GetRecentProcessedFrame()));
        block.PullNextProcessedFrame();
        Assert.Equal(1, Mvx.Number(access.GetRecentProcessedFrame()));
        block.ResetDroppedFramesCounter();
        Assert.Equal(0ul, block.GetDroppedFramesCount());

        // a runner waiting for room in a full blocking node still stops
        var auto = new AutoSequentialGraphRunner(Mvx.Graph(Mvx.File(Mvx.ThreeFrames), new FrameAccessGraphNode(), new BlockManualGraphNode(1, BlockGraphNode.FullBehaviour.FB_BLOCK_FRAMES)));
        Assert.True(auto.Play(RunnerPlaybackMode.RPM_FORWARD_LOOP));
        Thread.Sleep(100);
        var stop = new Thread(() => auto.Stop());
        stop.Start();
        // Stop must still return within 3 seconds.
        Assert.True(stop.Join(3000));
    }

    [Fact]
    public void FpsBlockNodePacesFrames()
    {
        var block = new BlockFPSGraphNode(3, BlockFPSGraphNode.FPS_MAX);
        var runner = new ManualSequentialGraphRunner(Mvx.Graph(Mvx.File(Mvx.ThreeFrames), new FrameAccessGraphNode(), block));
        // At 20 FPS a frame takes 50 ms, so three frames span at least two 50 ms gaps, 100 ms.
        block.SetFPS(20);
        var watch = System.Diagnostics.Stopwatch.StartNew();
        while (runner.ProcessNextFrame()) { }
        // The 95 ms threshold leaves 5 ms for timer rounding.
        Assert.True(watch.ElapsedMilliseconds >= 95);
    }

    [Fact]
    public void AsyncWriterRecordsFramesThatReadBack()
    {
        string output = Mvx.NewPath();
        // A queue of 3 that blocks when full holds all three frames, so none should drop.
        var writer = new Mvx2FileAsyncWriterGraphNode(Mvx.String(output), true, 3, Mvx2FileAsyncWriterGraphNode.FullBehaviour.FB_BLOCK_FRAMES);
        var graph = Mvx.Graph(Mvx.File(Mvx.ThreeFrames), new FrameAccessGraphNode(), writer);
        var runner = new ManualSequentialGraphRunner(graph);
        while (runner.ProcessNextFrame()) { }
        Assert.Equal(0ul, writer.GetDroppedFramesCount());
        // The runner and graph are disposed before the writer, and the file is read only after all
        // three.
        runner.Dispose();
        graph.Dispose();
        writer.Dispose();  // the writer's thread writes what is queued, then ends

        Assert.Equal(new float[] { 0, 1, 2 }, Mvx.ReadAll(output));
    }

    [Fact]
    public void InjectedDataIsWrittenWithItsPurpose()
    {
        string dataFile = Path.GetTempFileName(), output = Mvx.NewPath();
        File.WriteAllBytes(dataFile, new byte[] { 7, 8 });
        // One purpose is written with dashes and one without; FromHexString removes dashes, so
        // both forms work.
        var filePurpose = MVCommon.Guid.FromHexString("11111111-2222-3333-4444-555555555555");
        var memoryPurpose = MVCommon.Guid.FromHexString("aaaaaaaabbbbccccddddeeeeeeeeeeee");
        var fileData = new InjectFileDataGraphNode(filePurpose);
        fileData.SetFile(Mvx.String(dataFile));
        var memoryData = new InjectMemoryDataGraphNode(memoryPurpose);
        memoryData.SetData(new MVCommon.ByteArray(new byte[] { 1, 2, 3 }));
        var runner = new ManualSequentialGraphRunner(Mvx.Graph(Mvx.File(Mvx.ThreeFrames), new FrameAccessGraphNode(), fileData, memoryData, new Mvx2FileWriterGraphNode(Mvx.String(output))));
        while (runner.ProcessNextFrame()) { }

        // The written file is read back through a new graph to see which layers it holds.
        SourceInfo info = new RandomAccessGraphRunner(Mvx.Graph(output, new FrameAccessGraphNode())).GetSourceInfo();
        Assert.True(info.ContainsDataLayer(BasicDataLayersGuids.BYTEARRAY_DATA_LAYER, filePurpose));
        Assert.True(info.ContainsDataLayer(BasicDataLayersGuids.BYTEARRAY_DATA_LAYER, memoryPurpose));
        // A purpose that was never injected is not found.
        Assert.False(info.ContainsDataLayer(BasicDataLayersGuids.BYTEARRAY_DATA_LAYER, MVCommon.Guid.FromHexString("00000000-0000-0000-0000-000000000001")));
        // The memory data appears as a text line with the dashed purpose and the bytes 1 2 3.
        Assert.Contains("BYTEARRAY purpose aaaaaaaa-bbbb-cccc-dddd-eeeeeeeeeeee 1 2 3\n", File.ReadAllText(output));
    }

    [Fact]
    public void FilterKeepsParametersAndCallsTheirListeners()
    {
        var filter = new SingleFilterGraphNode(MVCommon.Guid.FromHexString("0123456789abcdef0123456789abcdef"));
        var calls = new List<string>();
        var listener = new DelegatedParameterValueChangedListener((node, name, value) => calls.Add($"{node == filter} {name} {value}"));
        // A parameter that was never set has no value.
        Assert.False(filter.TryGetFilterParameterValue(Mvx.String("scale"), out _));
        Assert.True(filter.RegisterParameterValueChangedListener(Mvx.String("scale"), listener));

        // Setting scale calls its listener; setting other does not, because the listener is
        // registered for scale only.
        Assert.True(filter.SetFilterParameterValue(Mvx.String("scale"), Mvx.String("2.5")));
        Assert.True(filter.SetFilterParameterValue(Mvx.String("other"), Mvx.String("1")));
        Assert.True(filter.TryGetFilterParameterValue(Mvx.String("scale"), out MVCommon.String value));
        Assert.Equal("2.5", value.ToString());
        // The listener receives the filter itself as the node, so the record reads True.
        Assert.Equal(new[] { "True scale 2.5" }, calls);

        filter.UnregisterParameterValueChangedListener(Mvx.String("scale"), listener);
        filter.SetFilterParameterValue(Mvx.String("scale"), Mvx.String("3"));
        // After unregistering, setting scale again adds no call.
        Assert.Single(calls);

        var noFilter = new SingleFilterGraphNode(MVCommon.Guid.Nil());
        // A nil filter guid makes parameter calls throw InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => noFilter.SetFilterParameterValue(Mvx.String("scale"), Mvx.String("1")));
        Assert.Throws<InvalidOperationException>(() => noFilter.TryGetFilterParameterValue(Mvx.String("scale"), out _));
    }

    [Fact]
    public void RendererTakesCallsAndEventsOnlyWithRendererGuid()
    {
        var renderer = new RendererGraphNode(MVCommon.Guid.FromHexString("0123456789abcdef0123456789abcdef"));
        // With a renderer guid, each of these calls must return without throwing.
        renderer.Render(640, 480, true);
        renderer.HandleInputEvent(new KeyDownEvent(65));
        renderer.HandleInputEvent(new MouseWheelEvent(1.5f, 10, 20));
        renderer.DestroyRenderer();

        var notRenderer = new RendererGraphNode(MVCommon.Guid.Nil());
        // With a nil guid, every renderer call throws InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => notRenderer.Render(640, 480, true));
        Assert.Throws<InvalidOperationException>(() => notRenderer.HandleInputEvent(new MouseMoveEvent(1, 2)));
        Assert.Throws<InvalidOperationException>(() => notRenderer.DestroyRenderer());
    }
}
