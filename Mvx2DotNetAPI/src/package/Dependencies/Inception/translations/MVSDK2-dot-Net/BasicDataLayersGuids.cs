/*
 * Exposes the native library's identifiers for its basic data layers (audio, mesh vertex streams,
 * camera parameters, transform, segment info, byte arrays and several texture formats) as static
 * MVCommon.Guid properties. Each property getter calls its matching Mvx2 export, which returns a
 * native pointer, and wraps that pointer in a new MVCommon.Guid. Nothing is cached on the managed
 * side, so every read crosses into native code and yields a separate wrapper object. The resulting
 * Guids are the values callers pass to queries such as SourceInfo.ContainsDataLayer.
 */
using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
    /// <summary>
    /// Holds no state of its own: the 18 properties are independent of each other and can be read
    /// in any order.
    /// </summary>
    public static class BasicDataLayersGuids
    {
        /// <summary>
        /// Example of the shared pattern: reading AUDIO_DATA_LAYER twice calls
        /// Mvx2_BasicDataLayersGuids_GetAudioDataLayer twice and returns two distinct MVCommon.Guid
        /// instances, so store the value once instead of re-reading the property inside a per-frame
        /// loop.
        /// </summary>
        public static MVCommon.Guid AUDIO_DATA_LAYER { get { return new MVCommon.Guid(Mvx2_BasicDataLayersGuids_GetAudioDataLayer()); } }
        public static MVCommon.Guid VERTEX_POSITIONS_DATA_LAYER { get { return new MVCommon.Guid(Mvx2_BasicDataLayersGuids_GetVertexPositionsDataLayer()); } }
        public static MVCommon.Guid VERTEX_COLORS_DATA_LAYER { get { return new MVCommon.Guid(Mvx2_BasicDataLayersGuids_GetVertexColorsDataLayer()); } }
        public static MVCommon.Guid VERTEX_NORMALS_DATA_LAYER { get { return new MVCommon.Guid(Mvx2_BasicDataLayersGuids_GetVertexNormalsDataLayer()); } }
        public static MVCommon.Guid VERTEX_UVS_DATA_LAYER { get { return new MVCommon.Guid(Mvx2_BasicDataLayersGuids_GetVertexUVsDataLayer()); } }
        public static MVCommon.Guid VERTEX_INDICES_DATA_LAYER { get { return new MVCommon.Guid(Mvx2_BasicDataLayersGuids_GetVertexIndicesDataLayer()); } }
        public static MVCommon.Guid CAMERA_PARAMS_DATA_LAYER { get { return new MVCommon.Guid(Mvx2_BasicDataLayersGuids_GetCameraParamsDataLayer()); } }
        public static MVCommon.Guid TRANSFORM_DATA_LAYER { get { return new MVCommon.Guid(Mvx2_BasicDataLayersGuids_GetTransformDataLayer()); } }
        public static MVCommon.Guid SEGMENT_INFO_DATA_LAYER { get { return new MVCommon.Guid(Mvx2_BasicDataLayersGuids_GetSegmentInfoDataLayer()); } }
        public static MVCommon.Guid BYTEARRAY_DATA_LAYER { get { return new MVCommon.Guid(Mvx2_BasicDataLayersGuids_GetByteArrayDataLayer()); } }
        /// <summary>
        /// The texture-layer properties from here on differ only in the native export they call, so
        /// adding another layer means adding both a property and a DllImport whose method name
        /// matches the export exactly.
        /// </summary>
        public static MVCommon.Guid DEPTHMAP_TEXTURE_DATA_LAYER { get { return new MVCommon.Guid(Mvx2_BasicDataLayersGuids_GetDepthmapTextureDataLayer()); } }
        public static MVCommon.Guid IR_TEXTURE_DATA_LAYER { get { return new MVCommon.Guid(Mvx2_BasicDataLayersGuids_GetIRTextureDataLayer()); } }
        public static MVCommon.Guid RGB_TEXTURE_DATA_LAYER { get { return new MVCommon.Guid(Mvx2_BasicDataLayersGuids_GetRGBTextureDataLayer()); } }
        public static MVCommon.Guid NVX_TEXTURE_DATA_LAYER { get { return new MVCommon.Guid(Mvx2_BasicDataLayersGuids_GetNVXTextureDataLayer()); } }
        public static MVCommon.Guid DXT5YCOCG_TEXTURE_DATA_LAYER { get { return new MVCommon.Guid(Mvx2_BasicDataLayersGuids_GetDXT5YCOCGTextureDataLayer()); } }
        public static MVCommon.Guid DXT1_TEXTURE_DATA_LAYER { get { return new MVCommon.Guid(Mvx2_BasicDataLayersGuids_GetDXT1TextureDataLayer()); } }
        public static MVCommon.Guid ETC2_TEXTURE_DATA_LAYER { get { return new MVCommon.Guid(Mvx2_BasicDataLayersGuids_GetETC2TextureDataLayer()); } }
        public static MVCommon.Guid ASTC_TEXTURE_DATA_LAYER { get { return new MVCommon.Guid(Mvx2_BasicDataLayersGuids_GetASTCTextureDataLayer()); } }

        /// <summary>
        /// Each import binds by name to an export of the library the runtime resolves from the name
        /// Mvx2 under its platform naming rules; binding happens on first call, so a missing
        /// library or misspelled entry point surfaces only when the property is first read, as
        /// DllNotFoundException or EntryPointNotFoundException.
        /// </summary>
        [DllImport("Mvx2")]
        private static extern nint Mvx2_BasicDataLayersGuids_GetAudioDataLayer();

        [DllImport("Mvx2")]
        private static extern nint Mvx2_BasicDataLayersGuids_GetVertexPositionsDataLayer();

        [DllImport("Mvx2")]
        private static extern nint Mvx2_BasicDataLayersGuids_GetVertexColorsDataLayer();

        [DllImport("Mvx2")]
        private static extern nint Mvx2_BasicDataLayersGuids_GetVertexNormalsDataLayer();

        [DllImport("Mvx2")]
        private static extern nint Mvx2_BasicDataLayersGuids_GetVertexUVsDataLayer();

        [DllImport("Mvx2")]
        private static extern nint Mvx2_BasicDataLayersGuids_GetVertexIndicesDataLayer();

        [DllImport("Mvx2")]
        private static extern nint Mvx2_BasicDataLayersGuids_GetCameraParamsDataLayer();

        [DllImport("Mvx2")]
        private static extern nint Mvx2_BasicDataLayersGuids_GetTransformDataLayer();

        [DllImport("Mvx2")]
        private static extern nint Mvx2_BasicDataLayersGuids_GetSegmentInfoDataLayer();

        [DllImport("Mvx2")]
        private static extern nint Mvx2_BasicDataLayersGuids_GetByteArrayDataLayer();

        [DllImport("Mvx2")]
        private static extern nint Mvx2_BasicDataLayersGuids_GetDepthmapTextureDataLayer();

        [DllImport("Mvx2")]
        private static extern nint Mvx2_BasicDataLayersGuids_GetIRTextureDataLayer();

        [DllImport("Mvx2")]
        private static extern nint Mvx2_BasicDataLayersGuids_GetRGBTextureDataLayer();

        [DllImport("Mvx2")]
        private static extern nint Mvx2_BasicDataLayersGuids_GetNVXTextureDataLayer();

        [DllImport("Mvx2")]
        private static extern nint Mvx2_BasicDataLayersGuids_GetDXT5YCOCGTextureDataLayer();

        [DllImport("Mvx2")]
        private static extern nint Mvx2_BasicDataLayersGuids_GetDXT1TextureDataLayer();

        [DllImport("Mvx2")]
        private static extern nint Mvx2_BasicDataLayersGuids_GetETC2TextureDataLayer();

        [DllImport("Mvx2")]
        private static extern nint Mvx2_BasicDataLayersGuids_GetASTCTextureDataLayer();
    }
}
