/*
 * Wraps a native file-writer graph node. The constructor creates it with a path and an initial
 * recording flag, and EnableRecording and SetFilePath forward to native functions on the same
 * handle. Unlike the asynchronous writer, this node has no buffer size, no full-buffer policy and
 * no dropped-frame counter.
 */
using System;
using System.Runtime.InteropServices;
using Mvx2API;

namespace Mvx2BasicIO
{
    public class Mvx2FileWriterGraphNode : GraphNode
    {
        // ##########################
        // ### STATIC INTEROP API ###
        // ##########################
        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileWriterGraphNode_Create")]
        static extern System.IntPtr Mvx2BasicIO_Mvx2FileWriterGraphNode_Create(System.IntPtr filePath, bool enableRecording);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileWriterGraphNode_EnableRecording")]
        static extern void Mvx2BasicIO_Mvx2FileWriterGraphNode_EnableRecording(System.IntPtr nativeObject, bool enable);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileWriterGraphNode_SetFilePath")]
        static extern void Mvx2BasicIO_Mvx2FileWriterGraphNode_SetFilePath(System.IntPtr nativeObject, System.IntPtr filePath);

        // #######################
        // ### PUBLIC INTEROP ###
        // #######################
        public Mvx2FileWriterGraphNode(MVCommon.String filePath, bool enableRecording=true)
            : base(Mvx2BasicIO_Mvx2FileWriterGraphNode_Create(filePath.nativeStringObject, enableRecording))
        {
        }

        /// <summary>
        /// Uses the same flag the constructor receives as enableRecording. Called with no argument,
        /// it turns recording on, and passing false turns it off.
        /// </summary>
        public void EnableRecording(bool enable=true)
        {
            Mvx2BasicIO_Mvx2FileWriterGraphNode_EnableRecording(nativeObject, enable);
        }

        public void SetFilePath(MVCommon.String filePath)
        {
            Mvx2BasicIO_Mvx2FileWriterGraphNode_SetFilePath(nativeObject, filePath.nativeStringObject);
        }
    }
}
