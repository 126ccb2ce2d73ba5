/*
 * Wraps a native asynchronous file-writer graph node. The constructor creates the native node
 * through the GraphNode base with a path, a recording flag, a buffer size and a full-buffer
 * policy. Each later method forwards to one native function on the inherited nativeObject handle,
 * so path, recording and policy can be changed after creation. A native dropped-frames counter can
 * be read and reset through this wrapper.
 */
using System;
using System.Runtime.InteropServices;
using Mvx2API;

namespace Mvx2BasicIO
{
    public class Mvx2FileAsyncWriterGraphNode : GraphNode
    {
        // ##########################
        // ### STATIC INTEROP API ###
        // ##########################
        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_Create")]
        static extern System.IntPtr Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_Create(System.IntPtr filePath, bool enableRecording, uint bufferSize, FullBehaviour fullBehaviour);

        /// <summary>
        /// bool uses the default P/Invoke marshalling as a 4-byte boolean, so the native signature
        /// must match that size.
        /// </summary>
        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_EnableRecording")]
        static extern void Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_EnableRecording(System.IntPtr nativeObject, bool enable);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_SetFilePath")]
        static extern void Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_SetFilePath(System.IntPtr nativeObject, System.IntPtr filePath);

        /// <summary>
        /// FullBehaviour crosses the boundary as its underlying int value, so the enum order must
        /// match the native definition.
        /// </summary>
        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_SetFullBehaviour")]
        static extern void Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_SetFullBehaviour(System.IntPtr nativeObject, FullBehaviour fullBehaviour);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_GetDroppedFramesCount")]
        static extern UInt64 Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_GetDroppedFramesCount(System.IntPtr nativeObject);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_ResetDroppedFramesCounter")]
        static extern void Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_ResetDroppedFramesCounter(System.IntPtr nativeObject);

        // #######################
        // ### PUBLIC INTEROP ###
        // #######################
        public Mvx2FileAsyncWriterGraphNode(MVCommon.String filePath, bool enableRecording = true, uint bufferSize = 3, FullBehaviour fullBehaviour = FullBehaviour.FB_DROP_FRAMES)
            : base(Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_Create(filePath.nativeStringObject, enableRecording, bufferSize, fullBehaviour))
        {
        }

        /// <summary>
        /// Toggles the same flag the constructor receives as enableRecording. Called with no
        /// argument, it turns recording on.
        /// </summary>
        public void EnableRecording(bool enable=true)
        {
            Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_EnableRecording(nativeObject, enable);
        }

        public void SetFilePath(MVCommon.String filePath)
        {
            Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_SetFilePath(nativeObject, filePath.nativeStringObject);
        }

        public void SetFullBehaviour(FullBehaviour fullBehaviour)
        {
            Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_SetFullBehaviour(nativeObject, fullBehaviour);
        }

        /// <summary>
        /// Reads the native counter on every call and caches nothing on the managed side. The value
        /// comes back as an unsigned 64-bit number.
        /// </summary>
        public UInt64 GetDroppedFramesCount()
        {
            return Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_GetDroppedFramesCount(nativeObject);
        }

        public void ResetDroppedFramesCounter()
        {
            Mvx2BasicIO_Mvx2FileAsyncWriterGraphNode_ResetDroppedFramesCounter(nativeObject);
        }

        /// <summary>
        /// Members take the implicit values 0 for FB_DROP_FRAMES, which is the constructor default,
        /// and 1 for FB_BLOCK_FRAMES. Inserting or reordering members changes the value the native
        /// side receives.
        /// </summary>
        public enum FullBehaviour
        {
            FB_DROP_FRAMES,
            FB_BLOCK_FRAMES
        };
    }
}
