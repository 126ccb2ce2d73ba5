/*
 * Wraps a native file-reader graph node. The constructor creates it from the path's native string
 * through the GraphNode base. SetFilePath later points the same native node at another path
 * through the inherited nativeObject handle.
 */
using System;
using System.Runtime.InteropServices;
using Mvx2API;

namespace Mvx2BasicIO
{
    public class Mvx2FileReaderGraphNode : GraphNode
    {
        // ##########################
        // ### STATIC INTEROP API ###
        // ##########################
        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileReaderGraphNode_Create")]
        static extern System.IntPtr Mvx2BasicIO_Mvx2FileReaderGraphNode_Create(System.IntPtr filePath);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileReaderGraphNode_SetFilePath")]
        static extern void Mvx2BasicIO_Mvx2FileReaderGraphNode_SetFilePath(System.IntPtr nativeObject, System.IntPtr filePath);

        // #######################
        // ### PUBLIC INTEROP ###
        // #######################
        public Mvx2FileReaderGraphNode(MVCommon.String filePath)
            : base(Mvx2BasicIO_Mvx2FileReaderGraphNode_Create(filePath.nativeStringObject))
        {
        }

        /// <summary>
        /// Only the native string handle is passed, so the MVCommon.String must stay alive for the
        /// duration of the call.
        /// </summary>
        public void SetFilePath(MVCommon.String filePath)
        {
            Mvx2BasicIO_Mvx2FileReaderGraphNode_SetFilePath(nativeObject, filePath.nativeStringObject);
        }
    }
}
