/*
 * Reports facts about a file by creating a native info object from its path and querying it:
 * validity, frame count and rate, which kinds of data are present, the first frame and a
 * thumbnail. Each query passes the inherited nativeObject handle to one native function. The first
 * frame is the only managed state. It is fetched lazily, cached as a shared reference, handed out
 * as clones, and released together with the native object in DestroyNativeObject.
 */
using System;
using System.Runtime.InteropServices;
using Mvx2API;

namespace Mvx2BasicIO
{
    public class Mvx2FileBasicDataInfo : MVCommon.NativeObjectHolder
    {
        // ##########################
        // ### STATIC INTEROP API ###
        // ##########################
        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileBasicDataInfo_Create")]
        static extern System.IntPtr Mvx2BasicIO_Mvx2FileBasicDataInfo_Create(System.IntPtr filePath);

        /// <summary>
        /// Called only from DestroyNativeObject. After this call the handle refers to a deleted
        /// object.
        /// </summary>
        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileBasicDataInfo_Delete")]
        static extern void Mvx2BasicIO_Mvx2FileBasicDataInfo_Delete(System.IntPtr nativeObject);

        /// <summary>
        /// None of the wrappers below consult IsValid before calling native code.
        /// </summary>
        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileBasicDataInfo_IsValid")]
        static extern bool Mvx2BasicIO_Mvx2FileBasicDataInfo_IsValid(System.IntPtr nativeObject);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileBasicDataInfo_IsSingleFrame")]
        static extern bool Mvx2BasicIO_Mvx2FileBasicDataInfo_IsSingleFrame(System.IntPtr nativeObject);

        /// <summary>
        /// Frame count and rate are read straight from native code on each call, with nothing
        /// cached.
        /// </summary>
        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileBasicDataInfo_GetNumFrames")]
        static extern UInt32 Mvx2BasicIO_Mvx2FileBasicDataInfo_GetNumFrames(System.IntPtr nativeObject);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileBasicDataInfo_GetFPS")]
        static extern float Mvx2BasicIO_Mvx2FileBasicDataInfo_GetFPS(System.IntPtr nativeObject);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileBasicDataInfo_HasDepthMap")]
        static extern bool Mvx2BasicIO_Mvx2FileBasicDataInfo_HasDepthMap(System.IntPtr nativeObject);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileBasicDataInfo_HasIRTexture")]
        static extern bool Mvx2BasicIO_Mvx2FileBasicDataInfo_HasIRTexture(System.IntPtr nativeObject);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileBasicDataInfo_HasColorTexture")]
        static extern bool Mvx2BasicIO_Mvx2FileBasicDataInfo_HasColorTexture(System.IntPtr nativeObject);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileBasicDataInfo_HasVertices")]
        static extern bool Mvx2BasicIO_Mvx2FileBasicDataInfo_HasVertices(System.IntPtr nativeObject);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileBasicDataInfo_HasNormals")]
        static extern bool Mvx2BasicIO_Mvx2FileBasicDataInfo_HasNormals(System.IntPtr nativeObject);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileBasicDataInfo_HasColors")]
        static extern bool Mvx2BasicIO_Mvx2FileBasicDataInfo_HasColors(System.IntPtr nativeObject);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileBasicDataInfo_HasUVs")]
        static extern bool Mvx2BasicIO_Mvx2FileBasicDataInfo_HasUVs(System.IntPtr nativeObject);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileBasicDataInfo_HasIndices")]
        static extern bool Mvx2BasicIO_Mvx2FileBasicDataInfo_HasIndices(System.IntPtr nativeObject);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileBasicDataInfo_HasAudio")]
        static extern bool Mvx2BasicIO_Mvx2FileBasicDataInfo_HasAudio(System.IntPtr nativeObject);

        /// <summary>
        /// GetFirstFrame treats an IntPtr.Zero result as no frame and wraps any other value in a
        /// Frame.
        /// </summary>
        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileBasicDataInfo_GetFirstFrame")]
        static extern System.IntPtr Mvx2BasicIO_Mvx2FileBasicDataInfo_GetFirstFrame(System.IntPtr nativeObject);

        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileBasicDataInfo_CanRenderThumbnail")]
        static extern bool Mvx2BasicIO_Mvx2FileBasicDataInfo_CanRenderThumbnail(System.IntPtr nativeObject);

        /// <summary>
        /// A byte array is blittable, so it is pinned and passed by pointer. Anything the native
        /// side writes lands directly in the caller's array.
        /// </summary>
        [DllImportAttribute(Constants.INTEROP_DLL, EntryPoint = "Mvx2BasicIO_Mvx2FileBasicDataInfo_RenderThumbnail")]
        static extern void Mvx2BasicIO_Mvx2FileBasicDataInfo_RenderThumbnail(System.IntPtr nativeObject, byte[] targetBufferRGBA, Int32 targetWidth, Int32 targetHeight);

        // #######################
        // ### PUBLIC INTEROP ###
        // #######################
        private MVCommon.SharedRef<Frame> m_firstFrame;

        /// <summary>
        /// The native info object is created from the path's native string before the constructor
        /// body runs. The base holder keeps the returned handle as nativeObject.
        /// </summary>
        public Mvx2FileBasicDataInfo(MVCommon.String filePath) : base(Mvx2BasicIO_Mvx2FileBasicDataInfo_Create(filePath.nativeStringObject))
        {
        }

        /// <summary>
        /// Deletes the native object first, then disposes the cached first-frame reference. The
        /// field is then cleared so that a repeated call does not dispose the same reference twice.
        /// </summary>
        protected override void DestroyNativeObject()
        {
            Mvx2BasicIO_Mvx2FileBasicDataInfo_Delete(nativeObject);

            if (m_firstFrame != null)
            {
                m_firstFrame.Dispose();
                m_firstFrame = null;
            }
        }

        public bool IsValid()
        {
            return Mvx2BasicIO_Mvx2FileBasicDataInfo_IsValid(nativeObject);
        }

        public bool IsSingleFrame()
        {
            return Mvx2BasicIO_Mvx2FileBasicDataInfo_IsSingleFrame(nativeObject);
        }

        public UInt32 GetNumFrames()
        {
            return Mvx2BasicIO_Mvx2FileBasicDataInfo_GetNumFrames(nativeObject);
        }

        public float GetFPS()
        {
            return Mvx2BasicIO_Mvx2FileBasicDataInfo_GetFPS(nativeObject);
        }

        public bool HasDepthMap()
        {
            return Mvx2BasicIO_Mvx2FileBasicDataInfo_HasDepthMap(nativeObject);
        }

        public bool HasIRTexture()
        {
            return Mvx2BasicIO_Mvx2FileBasicDataInfo_HasIRTexture(nativeObject);
        }

        public bool HasColorTexture()
        {
            return Mvx2BasicIO_Mvx2FileBasicDataInfo_HasColorTexture(nativeObject);
        }

        public bool HasVertices()
        {
            return Mvx2BasicIO_Mvx2FileBasicDataInfo_HasVertices(nativeObject);
        }

        public bool HasNormals()
        {
            return Mvx2BasicIO_Mvx2FileBasicDataInfo_HasNormals(nativeObject);
        }

        public bool HasColors()
        {
            return Mvx2BasicIO_Mvx2FileBasicDataInfo_HasColors(nativeObject);
        }

        public bool HasUVs()
        {
            return Mvx2BasicIO_Mvx2FileBasicDataInfo_HasUVs(nativeObject);
        }

        public bool HasIndices()
        {
            return Mvx2BasicIO_Mvx2FileBasicDataInfo_HasIndices(nativeObject);
        }

        public bool HasAudio()
        {
            return Mvx2BasicIO_Mvx2FileBasicDataInfo_HasAudio(nativeObject);
        }

        /// <summary>
        /// Native code is asked for the first frame until it returns one. The first non-zero
        /// pointer is wrapped in a SharedRef and cached in m_firstFrame. Every later call returns
        /// CloneRef of that cache instead of the cached reference itself, which stays owned by this
        /// object until DestroyNativeObject. Example: a first call that gets IntPtr.Zero returns
        /// null. A second call that gets a valid pointer caches it. A third call returns a clone
        /// without calling native code.
        /// </summary>
        public MVCommon.SharedRef<Frame> GetFirstFrame()
        {
            if (m_firstFrame != null)
            {
                return m_firstFrame.CloneRef();
            }

            var firstFrameNative = Mvx2BasicIO_Mvx2FileBasicDataInfo_GetFirstFrame(nativeObject);

            if (firstFrameNative != IntPtr.Zero)
            {
                m_firstFrame = MVCommon.SharedRef<Frame>.Create(new Frame(firstFrameNative));
            }
            
            // This is null only when native code returned IntPtr.Zero on this call.
            return m_firstFrame != null ? m_firstFrame.CloneRef() : null;
        }

        public bool CanRenderThumbnail()
        {
            return Mvx2BasicIO_Mvx2FileBasicDataInfo_CanRenderThumbnail(nativeObject);
        }

        /// <summary>
        /// The array length is not compared with targetWidth and targetHeight here, so the caller
        /// must size the buffer for the native renderer.
        /// </summary>
        public void RenderThumbnail(byte[] targetBufferRGBA, int targetWidth, int targetHeight)
        {
            Mvx2BasicIO_Mvx2FileBasicDataInfo_RenderThumbnail(nativeObject, targetBufferRGBA, targetWidth, targetHeight);
        }
    }
}
