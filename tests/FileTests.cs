/*
 * Tests reading, writing and running graphs over temporary MVX text files made by Mvx.File, naming
 * each frame by its first vertex's x. Most expected values come from Mvx.ThreeFrames: frame 0 has
 * two vertices, (0,0,0) red and (1,2,3) green, with UVs and indices, while frames 1 and 2 hold one
 * vertex each.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Mvx2API;
using Mvx2BasicIO;
using Xunit;

public class FileTests
{
    [Fact]
    public void SyncReaderReadsInPlaybackOrderAndEnds()
    {
        string path = Mvx.File(Mvx.ThreeFrames);
        Assert.Equal(new float[] { 0, 1, 2 }, Mvx.ReadAll(path));

        var backward = new Mvx2FileSyncReader(Mvx.String(path), RunnerPlaybackMode.RPM_BACKWARD_ONCE);
        // Backward-once starts at the last frame, 2, and walks down.
        Assert.Equal(2, Mvx.Number(backward.ReadNextFrame()));
        Assert.Equal(1, Mvx.Number(backward.ReadNextFrame()));
        Assert.Equal(0, Mvx.Number(backward.ReadNextFrame()));
        // After frame 0 the reader returns null to mark the end.
        Assert.Null(backward.ReadNextFrame());
    }

    [Fact]
    public void RandomAccessReaderReadsAnyFrameAndNoneOutOfRange()
    {
        var reader = new Mvx2FileRandomAccessReader(Mvx.String(Mvx.File(Mvx.ThreeFrames)));
        Assert.Equal(2, Mvx.Number(reader.ReadFrame(2)));
        Assert.Equal(0, Mvx.Number(reader.ReadFrame(0)));
        // Index 3 is one past the last of the three frames, so there is no frame.
        Assert.Null(reader.ReadFrame(3));
    }

    [Fact]
    public void AsyncReaderDeliversEveryFrameAndFailsForMissingFile()
    {
        var numbers = new List<float>();
        var listener = new DelegatedFrameListener(frame => numbers.Add(Mvx.Number(frame)));
        var reader = new Mvx2FileAsyncReader(Mvx.String(Mvx.File(Mvx.ThreeFrames)), listener);
        // Passing true makes Play wait until playback ends, so the list is complete when it is
        // checked next.
        Assert.True(reader.Play(RunnerPlaybackMode.RPM_FORWARD_ONCE, true));
        Assert.Equal(new float[] { 0, 1, 2 }, numbers);

        var missing = new Mvx2FileAsyncReader(Mvx.String(Mvx.NewPath()), listener);
        // The same listener is reused; Play reports failure because the file does not exist.
        Assert.False(missing.Play(RunnerPlaybackMode.RPM_FORWARD_ONCE, true));
    }

    [Fact]
    public void FileInfoDescribesFileAndRendersThumbnail()
    {
        var info = new Mvx2FileBasicDataInfo(Mvx.String(Mvx.File(Mvx.ThreeFrames)));
        Assert.True(info.IsValid());
        Assert.False(info.IsSingleFrame());
        Assert.Equal(3u, info.GetNumFrames());
        // 100 comes from the file's MVX2 100 header.
        Assert.Equal(100f, info.GetFPS());
        Assert.True(info.HasVertices() && info.HasColors() && info.HasUVs() && info.HasIndices());
        Assert.False(info.HasNormals() || info.HasAudio() || info.HasDepthMap());
        // Disposing the shared reference releases the frame once its last reference goes; 0 0 0 1
        // 2 3 are frame 0's two vertices.
        using (var first = info.GetFirstFrame())
            Assert.Equal(new float[] { 0, 0, 0, 1, 2 ,3 }, Mvx.Vertices(first.sharedObj));

        // vertex (1, 2) is the top right corner of its bounding box, in its colour (green)
        Assert.True(info.CanRenderThumbnail());
        // 4 by 4 pixels at 4 RGBA bytes each is 64 bytes. Pixel (row, col) starts at byte
        // (row*4+col)*4.
        byte[] rgba = new byte[4 * 4 * 4];
        info.RenderThumbnail(rgba, 4, 4);
        // Byte 12 is pixel 3, row 0, col 3, the top right, which holds the green vertex (1,2).
        Assert.Equal(new byte[] { 0, 255, 0, 255 }, rgba[12..16]);
        // Byte 48 is pixel 12, row 3, col 0, the bottom left, which holds the red vertex (0,0),
        // the box minimum.
        Assert.Equal(new byte[] { 255, 0, 0, 255 }, rgba[48..52]);
        // The top left pixel has no vertex, so it stays all zero.
        Assert.Equal(new byte[4], rgba[0..4]);
    }

    [Fact]
    public void FileInfoRejectsInvalidFile()
    {
        // The three texts are a layer before any frame line, a colour value of 256, and an unknown
        // layer name.
        foreach (string text in new[] { "MVX2 30\nVERTEX_POSITIONS 1 2 3\n", "MVX2 30\nframe\nVERTEX_COLORS 256\n", "MVX2 30\nframe\nNO_SUCH 1\n" })
        {
            var info = new Mvx2FileBasicDataInfo(Mvx.String(Mvx.File(text)));
            Assert.False(info.IsValid());
            Assert.Null(info.GetFirstFrame());
        }
    }

    [Fact]
    public void WriterRecordsFramesThatReadBack()
    {
        string output = Mvx.NewPath(), second = Mvx.NewPath(), notRecorded = Mvx.NewPath();
        string text = Mvx.ThreeFrames.Replace("MVX2 100", "MVX2 23.9760246");  // an FPS that needs 9 digits
        var writer = new Mvx2FileWriterGraphNode(Mvx.String(output));
        var off = new Mvx2FileWriterGraphNode(Mvx.String(notRecorded), false);
        // Mvx.Graph puts both writers after the reader and the access node last.
        var runner = new ManualSequentialGraphRunner(Mvx.Graph(Mvx.File(text), new FrameAccessGraphNode(), writer, off));
        while (runner.ProcessNextFrame()) { }

        Assert.Equal(new float[] { 0, 1, 2 }, Mvx.ReadAll(output));
        // Newlines are ignored, so the writer must reproduce the input text exactly, including the
        // full-precision FPS header.
        Assert.Equal(text.Replace("\n", ""), File.ReadAllText(output).Replace("\n", ""));
        Assert.False(File.Exists(notRecorded));

        // a new path starts a new file
        writer.SetFilePath(Mvx.String(second));
        // Restarting after SetFilePath writes the backward pass to the second file and leaves the
        // first file as it was.
        runner.RestartWithPlaybackMode(RunnerPlaybackMode.RPM_BACKWARD_ONCE);
        while (runner.ProcessNextFrame()) { }
        Assert.Equal(new float[] { 2, 1, 0 }, Mvx.ReadAll(second));
        Assert.Equal(new float[] { 0, 1, 2 }, Mvx.ReadAll(output));
    }

    [Fact]
    public void MeshDataCopiesLayersAndBoundingBox()
    {
        // Frame 0 is the only frame that has colours, UVs and indices.
        MeshData mesh = FrameMeshExtractor.GetMeshData(new Mvx2FileRandomAccessReader(Mvx.String(Mvx.File(Mvx.ThreeFrames))).ReadFrame(0));
        Assert.Equal(2u, mesh.GetNumVertices());
        var vertices = new Vec3[2];
        Assert.True(mesh.CopyVerticesVec3(vertices));
        // Vertex 1 is (1,2,3), so z is 3.
        Assert.Equal(3f, vertices[1].z);
        var colors = new Col[2];
        Assert.True(mesh.CopyColorsColRGBA(colors));
        // Vertex 1's colour is 0 255 0; the file gives only RGB, yet alpha reads 255.
        Assert.Equal((byte)255, colors[1].g);
        Assert.Equal((byte)255, colors[1].a);
        var uvs = new float[4];
        Assert.True(mesh.CopyUVs(uvs));
        // Two UV pairs, (0.5, 0.25) and (1, 1), one per vertex.
        Assert.Equal(new float[] { 0.5f, 0.25f, 1, 1 }, uvs);
        var indices = new uint[3];
        Assert.True(mesh.CopyIndices(indices));
        Assert.Equal(new uint[] { 0, 1, 1 }, indices);
        var box = new float[6];
        Assert.True(mesh.CopyBoundingBox(box));
        // Minimum xyz, then maximum xyz, of (0,0,0) and (1,2,3).
        Assert.Equal(new float[] { 0, 0, 0, 1, 2, 3 }, box);

        // With no normals layer, the count is 0, the copy fails and the pointer is zero.
        Assert.Equal(0u, mesh.GetNumNormals());
        Assert.False(mesh.CopyNormals(new float[6]));
        Assert.Equal(IntPtr.Zero, mesh.GetNormals());
    }

    [Fact]
    public void ManualRunnerPlaysPingPongAndSeeks()
    {
        var access = new FrameAccessGraphNode();
        var runner = new ManualSequentialGraphRunner(Mvx.Graph(Mvx.File(Mvx.ThreeFrames), access));
        // Ping-pong never ends on its own, so the loop below stops after 6 frames.
        Assert.True(runner.RestartWithPlaybackMode(RunnerPlaybackMode.RPM_PINGPONG));
        var numbers = new List<float>();
        for (int i = 0; i < 6 && runner.ProcessNextFrame(); i++)
            numbers.Add(Mvx.Number(access.GetRecentProcessedFrame()));
        // The direction turns at each end without repeating the end frame: 0,1,2, then 1,0, then
        // 1.
        Assert.Equal(new float[] { 0, 1, 2, 1, 0, 1 }, numbers);

        // The seek makes frame 0 the next one processed, and playback then carries on to frame 1.
        runner.SeekFrame(0);
        Assert.True(runner.ProcessNextFrame());
        Assert.Equal(0, Mvx.Number(access.GetRecentProcessedFrame()));
        Assert.True(runner.ProcessNextFrame());
        Assert.Equal(1, Mvx.Number(access.GetRecentProcessedFrame()));
    }

    [Fact]
    public void AutoRunnerPausesResumesAndStops()
    {
        int count = 0;
        var listener = new DelegatedFrameListener(frame => Interlocked.Increment(ref count));
        // The listener runs off the test thread, so the count is changed with Interlocked.
        var runner = new AutoSequentialGraphRunner(Mvx.Graph(Mvx.File(Mvx.ThreeFrames), new FrameAccessGraphNode(), new BlockFPSGraphNode(), new AsyncFrameAccessGraphNode(listener)));
        Assert.Equal(RunnerPlaybackState.RPS_Stopped, runner.GetPlaybackState());
        Assert.True(runner.Play(RunnerPlaybackMode.RPM_FORWARD_LOOP));
        Assert.Equal(RunnerPlaybackState.RPS_Playing, runner.GetPlaybackState());
        Thread.Sleep(100);

        Assert.True(runner.Pause());
        Assert.Equal(RunnerPlaybackState.RPS_Paused, runner.GetPlaybackState());
        // The first wait lets any frame still in flight land before count is sampled.
        Thread.Sleep(50);
        int paused = count;
        Thread.Sleep(100);
        // Over 100 ms of pause, no frame is delivered.
        Assert.Equal(paused, count);

        Assert.True(runner.Resume());
        Assert.Equal(RunnerPlaybackState.RPS_Playing, runner.GetPlaybackState());
        Thread.Sleep(100);
        Assert.True(count > paused);
        Assert.True(runner.Stop());
        Assert.Equal(RunnerPlaybackState.RPS_Stopped, runner.GetPlaybackState());

        // a Play that waits until stopped ends on a Stop from another thread
        bool played = false;
        // Play with true blocks until playback stops, so it runs on its own thread.
        var play = new Thread(() => played = runner.Play(RunnerPlaybackMode.RPM_FORWARD_LOOP, true));
        play.Start();
        // Waiting for Playing first ensures the Stop below cannot come before Play has started.
        Assert.True(SpinWait.SpinUntil(() => runner.GetPlaybackState() == RunnerPlaybackState.RPS_Playing, 3000));
        var stop = new Thread(() => runner.Stop());
        stop.Start();
        // The 3-second joins turn a hang into a failure instead of a stuck test.
        Assert.True(stop.Join(3000) && play.Join(3000) && played);
    }

    [Fact]
    public void SourceInfoTellsFramesFpsAndLayers()
    {
        var runner = new RandomAccessGraphRunner(Mvx.Graph(Mvx.File(Mvx.ThreeFrames), new FrameAccessGraphNode()));
        SourceInfo info = runner.GetSourceInfo();
        Assert.Equal(3u, info.GetNumFrames());
        Assert.Equal(100f, info.GetFPS());
        // Only vertex positions are checked as present; normals are absent from every frame.
        Assert.True(info.ContainsDataLayer(BasicDataLayersGuids.VERTEX_POSITIONS_DATA_LAYER));
        Assert.False(info.ContainsDataLayer(BasicDataLayersGuids.VERTEX_NORMALS_DATA_LAYER));
    }

    [Fact]
    public void AppendingNodeAlreadyInGraphThrows()
    {
        var node = new FrameAccessGraphNode();
        // Each + appends a node and returns the builder.
        var builder = new ManualGraphBuilder() + new Mvx2FileReaderGraphNode(Mvx.String(Mvx.File(Mvx.ThreeFrames))) + node;
        // Appending a node the builder already holds throws.
        Assert.Throws<InvalidOperationException>(() => builder.AppendGraphNode(node));
        Assert.NotNull(builder.CompileGraphAndReset());
        // Once compiled, the node still belongs to the compiled graph, so a fresh builder rejects
        // it too.
        Assert.Throws<InvalidOperationException>(() => new ManualGraphBuilder().AppendGraphNode(node));
    }
}
