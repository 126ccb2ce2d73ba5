/*
 * Top-level program that checks the one path argument through a header-info object, prints its
 * frame count, FPS and present layers, then reads frames until the reader returns null.
 */
using System;
using System.Linq;
using Mvx2API;
using Mvx2BasicIO;

// Prints what an MVX file holds, then the vertex count and bounding box of each of its frames.
if (args.Length != 1)
{
    // Exit code 2 marks bad usage, separate from 1 for an invalid file and 0 for success.
    Console.Error.WriteLine("usage: Mvx2Info <file.mvx>");
    return 2;
}

var info = new Mvx2FileBasicDataInfo(new MVCommon.String(args[0]));
if (!info.IsValid())
{
    Console.WriteLine($"{args[0]} is not a valid MVX file");
    return 1;
}

// Only layers whose check returned true get printed, so a file with none prints an empty list.
var layers = new (string name, bool present)[]
{
    ("vertices", info.HasVertices()), ("normals", info.HasNormals()), ("colors", info.HasColors()),
    ("UVs", info.HasUVs()), ("indices", info.HasIndices()), ("audio", info.HasAudio()),
    ("depth map", info.HasDepthMap()), ("IR texture", info.HasIRTexture()), ("color texture", info.HasColorTexture()),
};
Console.WriteLine($"{args[0]}: valid MVX file, {info.GetNumFrames()} frame(s) at {info.GetFPS()} FPS");
Console.WriteLine($"layers: {string.Join(", ", layers.Where(l => l.present).Select(l => l.name))}");

var reader = new Mvx2FileSyncReader(new MVCommon.String(args[0]), RunnerPlaybackMode.RPM_FORWARD_ONCE);
// One six-float buffer serves every frame and is printed as two triples; when CopyBoundingBox
// returns false, leftover values are not shown.
var box = new float[6];
Frame frame;
for (int i = 0; (frame = reader.ReadNextFrame()) != null; i++)
{
    MeshData mesh = FrameMeshExtractor.GetMeshData(frame);
    string bounds = mesh.CopyBoundingBox(box) ? $"bounding box ({box[0]}, {box[1]}, {box[2]}) - ({box[3]}, {box[4]}, {box[5]})" : "no bounding box";
    Console.WriteLine($"frame {i}: {mesh.GetNumVertices()} vertices, {bounds}");
}
return 0;
