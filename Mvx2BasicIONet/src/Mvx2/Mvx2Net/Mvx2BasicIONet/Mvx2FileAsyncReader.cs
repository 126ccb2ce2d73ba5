/*
 * Builds a four-node graph at construction: a file reader, an automatic decompressor, a
 * BlockFPSGraphNode given the fps argument, and an asynchronous frame-access node bound to the
 * caller's FrameListener. The compiled graph is driven by an automatic sequential runner, which
 * Play starts and Stop halts. If graph compilation returns null, no runner is created, and Play
 * and Stop then return false without doing anything.
 */
using System;
using Mvx2API;

namespace Mvx2BasicIO
{
    public class Mvx2FileAsyncReader
    {
        /// <summary>
        /// These are sentinel values for the fps constructor parameter. They are passed unchanged
        /// to BlockFPSGraphNode, and the default is FPS_FROM_SOURCE (-1.0).
        /// </summary>
        public const float FPS_MAX = 0.0f;
        public const float FPS_FROM_SOURCE = -1.0f;
        public const float FPS_FPS_HALF_FROM_SOURCE = -2.0f;
        public const float FPS_DOUBLE_FROM_SOURCE = -3.0f;

        private AutoSequentialGraphRunner _graphRunner;
        private AsyncFrameAccessGraphNode _frameAccessGraphNode;

        public Mvx2FileAsyncReader(MVCommon.String filePath, FrameListener frameListener, float fps=FPS_FROM_SOURCE)
        {
            _frameAccessGraphNode = new AsyncFrameAccessGraphNode(frameListener);

            var builder = new ManualGraphBuilder();
            builder.AppendGraphNode(new Mvx2FileReaderGraphNode(filePath));
            builder.AppendGraphNode(new AutoDecompressorGraphNode());
            builder.AppendGraphNode(new BlockFPSGraphNode(3, fps));
            builder.AppendGraphNode(_frameAccessGraphNode);

            var graph = builder.CompileGraphAndReset();
            if (graph != null)
            {
                _graphRunner = new AutoSequentialGraphRunner(graph);
            }
        }

        public bool Play(RunnerPlaybackMode playbackMode, bool blockUntilStopped=false)
        {
            if (_graphRunner == null)
            {
                return false;
            }

            return _graphRunner.Play(playbackMode, blockUntilStopped);
        }

        public bool Stop()
        {
            if (_graphRunner == null)
            {
                return false;
            }

            return _graphRunner.Stop();
        }
    }
}
