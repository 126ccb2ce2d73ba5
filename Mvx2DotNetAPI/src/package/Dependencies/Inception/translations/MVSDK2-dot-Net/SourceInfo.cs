/*
 * Wraps native information about a graph runner's source: its frame count, its frame rate and
 * which data layers it carries. Data-layer queries take MVCommon.Guid values, such as those from
 * BasicDataLayersGuids, and pass their native pointers through.
 */
using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
    public class SourceInfo : MVCommon.NativeObjectHolder
    {
        internal SourceInfo(nint nativeObject)
            : base(nativeObject)
        {
        }

        protected override void DestroyNativeObject()
        {
            Mvx2_SourceInfo_Delete(nativeObject);
        }

        public uint GetNumFrames()
        {
            return Mvx2_SourceInfo_GetNumFrames(nativeObject);
        }
        public float GetFPS()
        {
            return Mvx2_SourceInfo_GetFPS(nativeObject);
        }

        public bool ContainsDataLayer(MVCommon.Guid dataLayerGuid, bool checkCompressedDataLayersToo = true)
        {
            // Example: ContainsDataLayer(BasicDataLayersGuids.RGB_TEXTURE_DATA_LAYER) is forwarded
            // to the overload below as (that guid, MVCommon.Guid.Nil(), true).
            return ContainsDataLayer(dataLayerGuid, MVCommon.Guid.Nil(), checkCompressedDataLayersToo);
        }

        public bool ContainsDataLayer(MVCommon.Guid dataLayerGuid, MVCommon.Guid purposeGuid, bool checkCompressedDataLayersToo = true)
        {
            // The flag defaults to true in both overloads and is passed to native code unchanged.
            return Mvx2_SourceInfo_ContainsDataLayer(nativeObject, dataLayerGuid.nativeGuidObject, purposeGuid.nativeGuidObject, checkCompressedDataLayersToo);
        }

        [DllImport("Mvx2")]
        private static extern void Mvx2_SourceInfo_Delete(nint nativeObject);

        [DllImport("Mvx2")]
        private static extern uint Mvx2_SourceInfo_GetNumFrames(nint nativeObject);

        [DllImport("Mvx2")]
        private static extern float Mvx2_SourceInfo_GetFPS(nint nativeObject);

        [DllImport("Mvx2")]
        private static extern bool Mvx2_SourceInfo_ContainsDataLayer(nint nativeObject, nint dataLayerGuid, nint purposeGuid, bool checkCompressedDataLayersToo);
    }
}
