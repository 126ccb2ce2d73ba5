/*
 * Reads single frames by index. A file reader, an automatic decompressor and a frame-access node
 * are compiled into a graph driven by a random-access runner. ReadFrame asks the runner to process
 * one frame and then fetches the result from the frame-access node.
 */
using System;
using Mvx2API;

namespace Mvx2BasicIO
{
    public class Mvx2FileRandomAccessReader
    {
        private RandomAccessGraphRunner _graphRunner;
        private FrameAccessGraphNode _frameAccessGraphNode;
        
        public Mvx2FileRandomAccessReader(MVCommon.String filePath)
        {
            _frameAccessGraphNode = new FrameAccessGraphNode();

            var builder = new ManualGraphBuilder();
            builder.AppendGraphNode(new Mvx2FileReaderGraphNode(filePath));
            builder.AppendGraphNode(new AutoDecompressorGraphNode());
            builder.AppendGraphNode(_frameAccessGraphNode);
            
            var graph = builder.CompileGraphAndReset();
            if (graph != null)
            {
                _graphRunner = new RandomAccessGraphRunner(graph);
            }
        }

        /// <summary>
        /// Returns null both when graph compilation failed in the constructor and when the runner
        /// rejects frameID, so callers cannot tell the two cases apart.
        /// </summary>
        public Frame ReadFrame(uint frameID)
        {
            if (_graphRunner == null)
            {
                return null;
            }
            
            if (!_graphRunner.ProcessFrame(frameID))
            {
                return null;
            }

            return _frameAccessGraphNode.GetRecentProcessedFrame();
        }
    }
}
