/*
 * Wraps a native network-receiver graph node configured with a list of unsupported transmitter
 * protocol versions, a commands socket and a data socket. A receive buffer capacity and a response
 * timeout are also given at creation. Both constructors create the native node through the
 * GraphNode base. Later setters change the version list or both sockets on the existing handle,
 * but capacity and timeout have no setter here.
 */
using System;
using System.Runtime.InteropServices;
using Mvx2API;

namespace Mvx2BasicIO
{
    public class NetworkReceiverGraphNode : GraphNode
    {
        // ##########################
        // ### STATIC INTEROP API ###
        // ##########################
        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_NetworkReceiverGraphNode_Create")]
        static extern System.IntPtr Mvx2BasicIO_NetworkReceiverGraphNode_Create(System.IntPtr unsupportedTransmitterProtocolVersions, System.IntPtr commandsSocket, System.IntPtr dataSocket, uint receiveBufferCapacity, Int64 responseReceiveTimeout);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_NetworkReceiverGraphNode_SetUnsupportedTransmitterProtocolVersions")]
        static extern void Mvx2BasicIO_NetworkReceiverGraphNode_SetUnsupportedTransmitterProtocolVersions(System.IntPtr nativeObject, System.IntPtr unsupportedTransmitterProtocolVersions);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_NetworkReceiverGraphNode_SetSockets")]
        static extern void Mvx2BasicIO_NetworkReceiverGraphNode_SetSockets(System.IntPtr nativeObject, System.IntPtr commandsSocket, System.IntPtr dataSocket);

        // #######################
        // ### PUBLIC INTEROP ###
        // #######################
        public NetworkReceiverGraphNode(MVCommon.String commandsSocket, MVCommon.String dataSocket, uint receiveBufferCapacity=5, Int64 responseReceiveTimeout=3000)
            : base(Mvx2BasicIO_NetworkReceiverGraphNode_Create(new MVCommon.String("").nativeStringObject, commandsSocket.nativeStringObject, dataSocket.nativeStringObject, receiveBufferCapacity, responseReceiveTimeout))
        {
        }

        /// <summary>
        /// This constructor takes the version list explicitly. The shorter constructor above passes
        /// a new empty MVCommon.String in its place and otherwise forwards the same arguments, with
        /// the same defaults of 5 for receiveBufferCapacity and 3000 for responseReceiveTimeout.
        /// </summary>
        public NetworkReceiverGraphNode(MVCommon.String unsupportedTransmitterProtocolVersions, MVCommon.String commandsSocket, MVCommon.String dataSocket, uint receiveBufferCapacity=5, Int64 responseReceiveTimeout=3000)
            : base(Mvx2BasicIO_NetworkReceiverGraphNode_Create(unsupportedTransmitterProtocolVersions.nativeStringObject, commandsSocket.nativeStringObject, dataSocket.nativeStringObject, receiveBufferCapacity, responseReceiveTimeout))
        {
        }

        public void SetUnsupportedTransmitterProtocolVersions(MVCommon.String unsupportedTransmitterProtocolVersions)
        {
            Mvx2BasicIO_NetworkReceiverGraphNode_SetUnsupportedTransmitterProtocolVersions(nativeObject, unsupportedTransmitterProtocolVersions.nativeStringObject);
        }

        /// <summary>
        /// Both sockets are replaced in one native call, and there is no setter for only one of
        /// them.
        /// </summary>
        public void SetSockets(MVCommon.String commandsSocket, MVCommon.String dataSocket)
        {
            Mvx2BasicIO_NetworkReceiverGraphNode_SetSockets(nativeObject, commandsSocket.nativeStringObject, dataSocket.nativeStringObject);
        }
    }
}
