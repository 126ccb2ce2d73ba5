using System.IO;
using Mvx2API;
using Mvx2BasicIO;

// Small MVX files in the stand-in's format and reads of the frames they hold.
static class Mvx
{
    // Three frames; the first vertex's x is the frame's number.
    public const string ThreeFrames = "MVX2 100\nframe\nVERTEX_POSITIONS 0 0 0 1 2 3\nVERTEX_COLORS 255 0 0 0 255 0\nVERTEX_UVS 0.5 0.25 1 1\nVERTEX_INDICES 0 1 1\n" +
        "frame\nVERTEX_POSITIONS 1 1 1\nframe\nVERTEX_POSITIONS 2 2 2\n";

    public static string File(string text)
    {
        // A random name on every call, so tests never share a file.
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mvx");
        System.IO.File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// Only a path; no file is created.
    /// </summary>
    public static string NewPath() => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mvx");

    /// <summary>
    /// Each call allocates a new native UTF-8 copy.
    /// </summary>
    public static MVCommon.String String(string text) => new MVCommon.String(text);

    public static float[] Vertices(Frame frame)
    {
        MeshData mesh = FrameMeshExtractor.GetMeshData(frame);
        // Three floats per vertex: two vertices need six.
        float[] vertices = new float[mesh.GetNumVertices() * 3];
        mesh.CopyVertices(vertices);
        return vertices;
    }

    /// <summary>
    /// In these files the first vertex's x is the frame's number.
    /// </summary>
    public static float Number(Frame frame) => Vertices(frame)[0];

    public static float[] ReadAll(string path)
    {
        var reader = new Mvx2FileSyncReader(String(path), RunnerPlaybackMode.RPM_FORWARD_ONCE);
        var numbers = new System.Collections.Generic.List<float>();
        // Null marks the end of forward-once reading.
        for (Frame frame; (frame = reader.ReadNextFrame()) != null;)
            numbers.Add(Number(frame));
        return numbers.ToArray();
    }

    // A graph of a file reader, the given nodes, and a frame access node last.
    public static Graph Graph(string path, FrameAccessGraphNode access, params GraphNode[] nodes)
    {
        var builder = new ManualGraphBuilder() + new Mvx2FileReaderGraphNode(String(path));
        foreach (var node in nodes)
            builder += node;
        return (builder + access).CompileGraphAndReset();
    }
}
