/*
 * Wraps a native network-transmitter graph node set up with a list of unsupported receiver
 * protocol versions, a commands socket, a data socket, a send buffer capacity and an initial
 * transmission flag. Construction goes through the GraphNode base. Each public method then
 * forwards to one native function on the inherited nativeObject handle, so versions, sockets and
 * the transmission flag can be changed on the existing node. A native dropped-atoms counter can be
 * read and reset, but the send buffer capacity has no setter here.
 */
using System;
using System.Runtime.InteropServices;
using Mvx2API;

namespace Mvx2BasicIO
{
    public class NetworkTransmitterGraphNode : GraphNode
    {
        // ##########################
        // ### STATIC INTEROP API ###
        // ##########################
        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_NetworkTransmitterGraphNode_Create")]
        static extern System.IntPtr Mvx2BasicIO_NetworkTransmitterGraphNode_Create(System.IntPtr unsupportedReceiverProtocolVersions, System.IntPtr commandsSocket, System.IntPtr dataSocket, uint sendBufferCapacity, bool enableTransmission);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_NetworkTransmitterGraphNode_SetUnsupportedReceiverProtocolVersions")]
        static extern void Mvx2BasicIO_NetworkTransmitterGraphNode_SetUnsupportedReceiverProtocolVersions(System.IntPtr nativeObject, System.IntPtr unsupportedReceiverProtocolVersions);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_NetworkTransmitterGraphNode_SetSockets")]
        static extern void Mvx2BasicIO_NetworkTransmitterGraphNode_SetSockets(System.IntPtr nativeObject, System.IntPtr commandsSocket, System.IntPtr dataSocket);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_NetworkTransmitterGraphNode_EnableTransmission")]
        static extern void Mvx2BasicIO_NetworkTransmitterGraphNode_EnableTransmission(System.IntPtr nativeObject, bool enable);

        /// <summary>
        /// The count is returned as an unsigned 64-bit value and is read fresh from native code on
        /// every call.
        /// </summary>
        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_NetworkTransmitterGraphNode_GetDroppedAtomsCount")]
        static extern UInt64 Mvx2BasicIO_NetworkTransmitterGraphNode_GetDroppedAtomsCount(System.IntPtr nativeObject);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_NetworkTransmitterGraphNode_ResetDroppedAtomsCounter")]
        static extern void Mvx2BasicIO_NetworkTransmitterGraphNode_ResetDroppedAtomsCounter(System.IntPtr nativeObject);

        // #######################
        // ### PUBLIC INTEROP ###
        // #######################
        public NetworkTransmitterGraphNode(MVCommon.String commandsSocket, MVCommon.String dataSocket, uint sendBufferCapacity=2, bool enableTransmission=true)
            : base(Mvx2BasicIO_NetworkTransmitterGraphNode_Create(new MVCommon.String("").nativeStringObject, commandsSocket.nativeStringObject, dataSocket.nativeStringObject, sendBufferCapacity, enableTransmission))
        {
        }

        /// <summary>
        /// This constructor takes the version list explicitly. The shorter constructor before it
        /// passes a new empty MVCommon.String instead and otherwise forwards the same arguments,
        /// defaulting sendBufferCapacity to 2 and enableTransmission to true.
        /// </summary>
        public NetworkTransmitterGraphNode(MVCommon.String unsupportedReceiverProtocolVersions, MVCommon.String commandsSocket, MVCommon.String dataSocket, uint sendBufferCapacity=2, bool enableTransmission=true)
            : base(Mvx2BasicIO_NetworkTransmitterGraphNode_Create(unsupportedReceiverProtocolVersions.nativeStringObject, commandsSocket.nativeStringObject, dataSocket.nativeStringObject, sendBufferCapacity, enableTransmission))
        {
        }

        public void SetUnsupportedReceiverProtocolVersions(MVCommon.String unsupportedReceiverProtocolVersions)
        {
            Mvx2BasicIO_NetworkTransmitterGraphNode_SetUnsupportedReceiverProtocolVersions(nativeObject, unsupportedReceiverProtocolVersions.nativeStringObject);
        }

        /// <summary>
        /// Both sockets are replaced together in one native call, and neither can be changed alone.
        /// </summary>
        public void SetSockets(MVCommon.String commandsSocket, MVCommon.String dataSocket)
        {
            Mvx2BasicIO_NetworkTransmitterGraphNode_SetSockets(nativeObject, commandsSocket.nativeStringObject, dataSocket.nativeStringObject);
        }

        /// <summary>
        /// Sets the same flag the constructor receives as enableTransmission. Called with no
        /// argument, it turns transmission on.
        /// </summary>
        public void EnableTransmission(bool enable=true)
        {
            Mvx2BasicIO_NetworkTransmitterGraphNode_EnableTransmission(nativeObject, enable);
        }

        public UInt64 GetDroppedAtomsCount()
        {
            return Mvx2BasicIO_NetworkTransmitterGraphNode_GetDroppedAtomsCount(nativeObject);
        }

        /// <summary>
        /// Resets the native counter that GetDroppedAtomsCount reads. No managed copy exists, so
        /// nothing on this side needs clearing.
        /// </summary>
        public void ResetDroppedAtomsCounter()
        {
            Mvx2BasicIO_NetworkTransmitterGraphNode_ResetDroppedAtomsCounter(nativeObject);
        }
    }
}
