/*
 * Builds a graph by appending nodes one at a time to a native builder created in the constructor;
 * compiling and resetting come from GraphBuilder.
 */
using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
    /// <summary>
    /// GraphBuilder allows to build a graph manually
    /// </summary>
    public class ManualGraphBuilder : GraphBuilder
    {
        public ManualGraphBuilder() : base(Mvx2_ManualGraphBuilder_Create())
        {
        }

        public ManualGraphBuilder AppendGraphNode(GraphNode graphNode)
        {
            // A null graphNode fails here with NullReferenceException; a native refusal becomes
            // InvalidOperationException, and returning this lets calls chain.
            if (!Mvx2_ManualGraphBuilder_AppendGraphNode(nativeObject, graphNode.nativeGraphNodeObject))
            {
                throw new System.InvalidOperationException("Failed to append a graph node to the graph. See logs for details");
            }
            return this;
        }

        /// <summary>
        /// Makes builder += node work, with the same exceptions as AppendGraphNode.
        /// </summary>
        public static ManualGraphBuilder operator +(ManualGraphBuilder graphBuilder, GraphNode graphNode)
        {
            return graphBuilder.AppendGraphNode(graphNode);
        }

        [DllImport("Mvx2")]
        private static extern nint Mvx2_ManualGraphBuilder_Create();

        [DllImport("Mvx2")]
        private static extern bool Mvx2_ManualGraphBuilder_AppendGraphNode(nint nativeObject, nint graphNode);
    }
}
