/*
 * Reads frames one at a time. A file reader, an automatic decompressor and a frame-access node are
 * compiled into a graph run by a manual sequential runner. Each ReadNextFrame advances the runner
 * by one frame and returns the frame the access node most recently processed, or null if there is
 * no runner or the step fails.
 */
using System;
using Mvx2API;

namespace Mvx2BasicIO
{
    public class Mvx2FileSyncReader
    {
        private ManualSequentialGraphRunner _graphRunner;
        private FrameAccessGraphNode _frameAccessGraphNode;

        public Mvx2FileSyncReader(MVCommon.String filePath, RunnerPlaybackMode playbackMode)
        {
            _frameAccessGraphNode = new FrameAccessGraphNode();

            var builder = new ManualGraphBuilder();
            builder.AppendGraphNode(new Mvx2FileReaderGraphNode(filePath));
            builder.AppendGraphNode(new AutoDecompressorGraphNode());
            builder.AppendGraphNode(_frameAccessGraphNode);

            var graph = builder.CompileGraphAndReset();
            if (graph != null)
            {
                _graphRunner = new ManualSequentialGraphRunner(graph);
                // The runner is restarted with the requested playback mode right after it is
                // created, so the mode is set before the first ReadNextFrame.
                _graphRunner.RestartWithPlaybackMode(playbackMode);
            }
        }

        public Frame ReadNextFrame()
        {
            if (_graphRunner == null)
            {
                return null;
            }

            if (!_graphRunner.ProcessNextFrame())
            {
                return null;
            }

            return _frameAccessGraphNode.GetRecentProcessedFrame();
        }
    }
}
