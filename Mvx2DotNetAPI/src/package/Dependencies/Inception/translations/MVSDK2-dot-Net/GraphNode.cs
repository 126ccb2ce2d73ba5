/*
 * Base wrapper for native graph nodes that also keeps a process-wide map from each native node
 * pointer to its managed wrapper, so code holding only a native pointer can recover the C# object.
 * Construction registers the wrapper, and DestroyNativeObject unregisters it before deleting the
 * native node; every access to the map goes through one lock.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Mvx2API
{
    /// <summary>
    /// GraphNode allows to get read access to this object from C# managed code
    /// </summary>
    public abstract class GraphNode : MVCommon.NativeObjectHolder
    {
        internal nint nativeGraphNodeObject
        {
            get
            {
                return nativeObject;
            }
        }

        protected GraphNode(nint nativeObject) : base(nativeObject)
        {
            lock(s_lockObject)
            {
                // Dictionary.Add throws ArgumentException if a wrapper for the same native pointer
                // is already registered.
                s_graphNodeInstances.Add(nativeObject, this);
            }
        }

        protected override void DestroyNativeObject()
        {
            lock(s_lockObject)
            {
                // Removed before the native delete so that a concurrent lookup cannot hand out a
                // wrapper whose native node is already gone.
                s_graphNodeInstances.Remove(nativeObject);
            }

            Mvx2_GraphNode_Delete(nativeObject);
        }

        [DllImport("Mvx2")]
        private static extern void Mvx2_GraphNode_Delete(nint nativeObject);

        public static GraphNode NativeObjectToGraphNode(nint nativeGraphNodeObject)
        {
            lock(s_lockObject)
            {
                if (s_graphNodeInstances.TryGetValue(nativeGraphNodeObject, out var returnValue))
                {
                    return returnValue;
                }
            }

            return null;
        }

        private static object s_lockObject = new object();
        private static Dictionary<nint, GraphNode> s_graphNodeInstances = new Dictionary<nint, GraphNode>();
    }
}
