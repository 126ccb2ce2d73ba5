/*
 * Tests the network transmitter and receiver nodes over loopback TCP. One graph reads a file and
 * sends frames on separate command and data sockets, while another receives them. Dropped-atom
 * counts show whether a receiver took each frame.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mvx2API;
using Mvx2BasicIO;
using Xunit;

public class NetworkTests
{
    private static MVCommon.String FreeSocket()
    {
        // Port 0 lets the system choose a free port; the listener is stopped so that a graph node
        // can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return Mvx.String($"tcp://127.0.0.1:{port}");
    }

    [Fact]
    public void FramesSentByOneGraphReachAnother()
    {
        // The command and data channels each need their own port.
        MVCommon.String commands = FreeSocket(), data = FreeSocket();
        string path = Mvx.File(Mvx.ThreeFrames.Replace("MVX2 100", "MVX2 23.9760246"));
        var transmitter = new NetworkTransmitterGraphNode(commands, data, 10);
        var sent = new RandomAccessGraphRunner(Mvx.Graph(path, new FrameAccessGraphNode(), transmitter));
        var access = new FrameAccessGraphNode();
        var received = new ManualSequentialGraphRunner((new ManualGraphBuilder() + new NetworkReceiverGraphNode(commands, data) + access).CompileGraphAndReset());

        // frame 0 until the receiver is connected and it is not dropped
        Assert.True(SpinWait.SpinUntil(() => { transmitter.ResetDroppedAtomsCounter(); sent.ProcessFrame(0); return transmitter.GetDroppedAtomsCount() == 0; }, 3000));
        // Frames 1 and 2 are sent only after frame 0 is known to have reached the receiver.
        Assert.True(sent.ProcessFrame(1) && sent.ProcessFrame(2));

        var file = new Mvx2FileRandomAccessReader(Mvx.String(path));
        for (uint i = 0; i < 3; i++)
        {
            // Frames arrive in send order and match the file's vertices and colour counts.
            Assert.True(received.ProcessNextFrame());
            Frame frame = access.GetRecentProcessedFrame();
            Assert.Equal(Mvx.Vertices(file.ReadFrame(i)), Mvx.Vertices(frame));
            Assert.Equal(FrameMeshExtractor.GetMeshData(file.ReadFrame(i)).GetNumColors(), FrameMeshExtractor.GetMeshData(frame).GetNumColors());
        }
        // The nine-digit FPS crosses the network intact.
        Assert.Equal(23.9760246f, received.GetSourceInfo().GetFPS());
    }

    [Fact]
    public void ReceiverRejectingTransmitterVersionGetsNoFrame()
    {
        MVCommon.String commands = FreeSocket(), data = FreeSocket();
        var transmitter = new NetworkTransmitterGraphNode(commands, data, 10);
        var sent = new RandomAccessGraphRunner(Mvx.Graph(Mvx.File(Mvx.ThreeFrames), new FrameAccessGraphNode(), transmitter));
        // This receiver is given a version string that the transmitter does not match.
        var received = new ManualSequentialGraphRunner((new ManualGraphBuilder() + new NetworkReceiverGraphNode(Mvx.String("3, 1"), commands, data, 5, 300) + new FrameAccessGraphNode()).CompileGraphAndReset());

        // Frame 0 is sent ten times, 20 ms apart, for about 200 ms of chances.
        for (int i = 0; i < 10; i++, Thread.Sleep(20))
            sent.ProcessFrame(0);
        Assert.False(received.ProcessNextFrame());
    }

    [Fact]
    public void FramesWithNoReceiverAreDroppedAtoms()
    {
        var transmitter = new NetworkTransmitterGraphNode(FreeSocket(), FreeSocket());
        var sent = new ManualSequentialGraphRunner(Mvx.Graph(Mvx.File(Mvx.ThreeFrames), new FrameAccessGraphNode(), transmitter));
        while (sent.ProcessNextFrame()) { }
        // With no receiver, each of the three frames counts as one dropped atom.
        Assert.Equal(3ul, transmitter.GetDroppedAtomsCount());

        transmitter.ResetDroppedAtomsCounter();
        // With transmission disabled, nothing is sent, so nothing counts as dropped.
        transmitter.EnableTransmission(false);
        sent.RestartWithPlaybackMode(RunnerPlaybackMode.RPM_FORWARD_ONCE);
        while (sent.ProcessNextFrame()) { }
        Assert.Equal(0ul, transmitter.GetDroppedAtomsCount());
    }
}
