using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
    /// <summary>
    /// GraphBuilder allows to build graphs
    /// </summary>
    public abstract class GraphBuilder : MVCommon.NativeObjectHolder
    {
        protected GraphBuilder(nint nativeObject) : base(nativeObject)
        { 
        }

        protected override void DestroyNativeObject()
        {
            Mvx2_GraphBuilder_Delete(nativeObject);
        }

        /// <summary>
        /// Compiles and build the appended nodes as a C# Graph instance.
        /// </summary>
        /// <returns>
        /// Graph - A graph instance with the all the graph nodes defied by the graph builder.
        /// </returns>
        public Graph CompileGraphAndReset()
        {
            // The native call also resets the builder, so the appended nodes are gone afterwards.
            // The returned Graph owns the new native graph.
            return new Graph(Mvx2_GraphBuilder_CompileGraphAndReset(nativeObject));
        }

        /// <summary>
        /// Resets the graph builder.
        /// </summary>
        public void Reset()
        {
            // Drops every appended node without producing a graph.
            Mvx2_GraphBuilder_Reset(nativeObject);
        }

        [DllImport("Mvx2")]
        private static extern void Mvx2_GraphBuilder_Delete(nint nativeObject);

        [DllImport("Mvx2")]
        private static extern nint Mvx2_GraphBuilder_CompileGraphAndReset(nint nativeObject);

        [DllImport("Mvx2")]
        private static extern void Mvx2_GraphBuilder_Reset(nint nativeObject);
    }
}
