/*
 * Wraps one native mesh and exposes its vertex positions, normals, colors, UVs, indices and
 * bounding box. Each attribute follows the same pattern: a GetNum call returns its count, a Get
 * call returns the address of the native data, and Copy variants write into a managed array, into
 * a caller-supplied native pointer, or into an array of Vec2, Vec3 or Col structs. None of the
 * copy methods passes a length, so the caller must allocate a large enough target first, usually
 * after querying the count. The copy methods report failure by returning false rather than
 * throwing.
 */
using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
    /// <summary>
    /// MeshData class allows to get read access to this object from C# managed code
    /// </summary>
    public class MeshData : MVCommon.NativeObjectHolder
    {
        public nint nativeMeshDataObject
        {
            get
            {
                return nativeObject;
            }
        }

        /// <summary>
        /// Internal, so instances come only from other code in this assembly; the wrapper deletes
        /// the native mesh in DestroyNativeObject.
        /// </summary>
        internal MeshData(nint nativeObject)
            : base(nativeObject)
        {
        }

        protected override void DestroyNativeObject()
        {
            Mvx2_MeshData_Delete(nativeObject);
        }

        /// <summary>
        /// Each count is read from native code on every call; nothing is cached here.
        /// </summary>
        public uint GetNumVertices()
        {
            return Mvx2_MeshData_GetNumVertices(nativeObject);
        }

        /// <summary>
        /// Returns a bare address, not a managed copy: nothing on the managed side ties that memory
        /// to this wrapper, so keep the MeshData alive while reading through the pointer with
        /// Marshal or unsafe code.
        /// </summary>
        public nint GetVertices()
        {
            return Mvx2_MeshData_GetVertices(nativeObject);
        }

        /// <summary>
        /// A float array is blittable, so the marshaler pins it and the native side writes straight
        /// into it; how many floats make up one vertex is decided natively.
        /// </summary>
        public bool CopyVertices(float[] targetVertices)
        {
            return Mvx2_MeshData_CopyVertices(nativeObject, targetVertices);
        }

        /// <summary>
        /// The Raw variant writes into memory the caller owns, for example from
        /// Marshal.AllocHGlobal or a fixed buffer, and the wrapper cannot check its size.
        /// </summary>
        public bool CopyVerticesRaw(nint targetVertices)
        {
            return Mvx2_MeshData_CopyVerticesRaw(nativeObject, targetVertices);
        }

        /// <summary>
        /// Vec3 results come back because the import marks the array [Out], which makes the
        /// marshaler copy native writes back into the managed array even if Vec3 is not blittable.
        /// </summary>
        public bool CopyVerticesVec3(Vec3[] targetVertices)
        {
            return Mvx2_MeshData_CopyVerticesVec3(nativeObject, targetVertices);
        }

        public uint GetNumNormals()
        {
            return Mvx2_MeshData_GetNumNormals(nativeObject);
        }

        public nint GetNormals()
        {
            return Mvx2_MeshData_GetNormals(nativeObject);
        }

        public bool CopyNormals(float[] targetNormals)
        {
            return Mvx2_MeshData_CopyNormals(nativeObject, targetNormals);
        }

        public bool CopyNormalsRaw(nint targetNormals)
        {
            return Mvx2_MeshData_CopyNormalsRaw(nativeObject, targetNormals);
        }

        public bool CopyNormalsVec3(Vec3[] targetNormals)
        {
            return Mvx2_MeshData_CopyNormalsVec3(nativeObject, targetNormals);
        }

        public uint GetNumColors()
        {
            return Mvx2_MeshData_GetNumColors(nativeObject);
        }

        public nint GetColorsRGB()
        {
            return Mvx2_MeshData_GetColorsRGB(nativeObject);
        }

        /// <summary>
        /// RGB colors are exchanged as bytes, while the RGBA copies below use Col structs or a raw
        /// pointer; there is no Get accessor that returns an RGBA address.
        /// </summary>
        public bool CopyColorsRGB(byte[] targetColors)
        {
            return Mvx2_MeshData_CopyColorsRGB(nativeObject, targetColors);
        }

        public bool CopyColorsRGBRaw(nint targetColors)
        {
            return Mvx2_MeshData_CopyColorsRGBRaw(nativeObject, targetColors);
        }

        public bool CopyColorsColRGBA(Col[] targetColors)
        {
            return Mvx2_MeshData_CopyColorsColRGBA(nativeObject, targetColors);
        }

        public bool CopyColorsRGBARaw(nint targetColors)
        {
            return Mvx2_MeshData_CopyColorsRGBARaw(nativeObject, targetColors);
        }

        public uint GetNumUVs()
        {
            return Mvx2_MeshData_GetNumUVs(nativeObject);
        }

        public nint GetUVs()
        {
            return Mvx2_MeshData_GetUVs(nativeObject);
        }

        public bool CopyUVs(float[] targetUVs)
        {
            return Mvx2_MeshData_CopyUVs(nativeObject, targetUVs);
        }

        public bool CopyUVsRaw(nint targetUVs)
        {
            return Mvx2_MeshData_CopyUVsRaw(nativeObject, targetUVs);
        }

        /// <summary>
        /// Same copy pattern as vertices and normals, with Vec2 structs as the typed form.
        /// </summary>
        public bool CopyUVsVec2(Vec2[] targetUVs)
        {
            return Mvx2_MeshData_CopyUVsVec2(nativeObject, targetUVs);
        }

        public uint GetNumIndices()
        {
            return Mvx2_MeshData_GetNumIndices(nativeObject);
        }

        public nint GetIndices()
        {
            return Mvx2_MeshData_GetIndices(nativeObject);
        }

        /// <summary>
        /// Indices are copied as uint values, and there is no struct-array variant for them.
        /// </summary>
        public bool CopyIndices(uint[] targetIndices)
        {
            return Mvx2_MeshData_CopyIndices(nativeObject, targetIndices);
        }

        public bool CopyIndicesRaw(nint targetIndices)
        {
            return Mvx2_MeshData_CopyIndicesRaw(nativeObject, targetIndices);
        }

        /// <summary>
        /// Both bounding-box overloads share one name, and the nint overload calls the Raw import;
        /// a null literal binds to this float[] overload because nint cannot be null.
        /// </summary>
        public bool CopyBoundingBox(float[] targetBoundingBox)
        {
            return Mvx2_MeshData_CopyBoundingBox(nativeObject, targetBoundingBox);
        }

        public bool CopyBoundingBox(nint targetBoundingBox)
        {
            return Mvx2_MeshData_CopyBoundingBoxRaw(nativeObject, targetBoundingBox);
        }

        [DllImport("Mvx2")]
        private static extern void Mvx2_MeshData_Delete(nint nativeObject);

        [DllImport("Mvx2")]
        private static extern uint Mvx2_MeshData_GetNumVertices(nint nativeObject);

        [DllImport("Mvx2")]
        private static extern nint Mvx2_MeshData_GetVertices(nint nativeObject);

        [DllImport("Mvx2")]
        private static extern bool Mvx2_MeshData_CopyVertices(nint nativeObject, float[] targetVertices);

        [DllImport("Mvx2")]
        private static extern bool Mvx2_MeshData_CopyVerticesRaw(nint nativeObject, nint targetVertices);

        /// <summary>
        /// Only the struct-array imports carry [Out]; the primitive-array imports rely on pinning
        /// for native writes to be visible.
        /// </summary>
        [DllImport("Mvx2")]
        private static extern bool Mvx2_MeshData_CopyVerticesVec3(nint nativeObject, [Out] Vec3[] targetVertices);

        [DllImport("Mvx2")]
        private static extern uint Mvx2_MeshData_GetNumNormals(nint nativeObject);

        [DllImport("Mvx2")]
        private static extern nint Mvx2_MeshData_GetNormals(nint nativeObject);

        [DllImport("Mvx2")]
        private static extern bool Mvx2_MeshData_CopyNormals(nint nativeObject, float[] targetNormals);

        [DllImport("Mvx2")]
        private static extern bool Mvx2_MeshData_CopyNormalsRaw(nint nativeObject, nint targetNormals);

        [DllImport("Mvx2")]
        private static extern bool Mvx2_MeshData_CopyNormalsVec3(nint nativeObject, [Out] Vec3[] targetNormals);

        [DllImport("Mvx2")]
        private static extern uint Mvx2_MeshData_GetNumColors(nint nativeObject);

        [DllImport("Mvx2")]
        private static extern nint Mvx2_MeshData_GetColorsRGB(nint nativeObject);

        [DllImport("Mvx2")]
        private static extern bool Mvx2_MeshData_CopyColorsRGB(nint nativeObject, byte[] targetColors);

        [DllImport("Mvx2")]
        private static extern bool Mvx2_MeshData_CopyColorsRGBRaw(nint nativeObject, nint targetColors);

        [DllImport("Mvx2")]
        private static extern bool Mvx2_MeshData_CopyColorsColRGBA(nint nativeObject, [Out] Col[] targetColors);

        [DllImport("Mvx2")]
        private static extern bool Mvx2_MeshData_CopyColorsRGBARaw(nint nativeObject, nint targetColors);

        [DllImport("Mvx2")]
        private static extern uint Mvx2_MeshData_GetNumUVs(nint nativeObject);

        [DllImport("Mvx2")]
        private static extern nint Mvx2_MeshData_GetUVs(nint nativeObject);

        [DllImport("Mvx2")]
        private static extern bool Mvx2_MeshData_CopyUVs(nint nativeObject, float[] targetUVs);

        [DllImport("Mvx2")]
        private static extern bool Mvx2_MeshData_CopyUVsRaw(nint nativeObject, nint targetUVs);

        [DllImport("Mvx2")]
        private static extern bool Mvx2_MeshData_CopyUVsVec2(nint nativeObject, [Out] Vec2[] targetUVs);

        [DllImport("Mvx2")]
        private static extern uint Mvx2_MeshData_GetNumIndices(nint nativeObject);

        [DllImport("Mvx2")]
        private static extern nint Mvx2_MeshData_GetIndices(nint nativeObject);

        [DllImport("Mvx2")]
        private static extern bool Mvx2_MeshData_CopyIndices(nint nativeObject, uint[] targetIndices);

        [DllImport("Mvx2")]
        private static extern bool Mvx2_MeshData_CopyIndicesRaw(nint nativeObject, nint targetIndices);

        [DllImport("Mvx2")]
        private static extern bool Mvx2_MeshData_CopyBoundingBox(nint nativeObject, float[] targetBoundingBox);

        [DllImport("Mvx2")]
        private static extern bool Mvx2_MeshData_CopyBoundingBoxRaw(nint nativeObject, nint targetBoundingBox);
    }
}
