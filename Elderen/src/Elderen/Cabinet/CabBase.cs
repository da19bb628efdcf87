/*
 * Adapts .NET streams to the handle-based file callbacks used for cabinet work. Each opened stream
 * is held by a GCHandle whose IntPtr value serves as the handle; the stream is stored under that
 * handle in a dictionary, and read, write, seek and close look it up there. The file wrappers
 * write their error code into erf.ErrorType and pass the real I/O to virtual On* methods that
 * subclasses can override. Open must come before any other call on a handle, and close takes the
 * handle out of the dictionary and frees its GCHandle. UserData is kept alive by its own GCHandle,
 * which is freed on reassignment or disposal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using Elderen.IO;

namespace Elderen.Cabinet
{
    public class CabBase: IDisposable
    {
        /// <summary>
        /// The finalizer frees the user-data handle when Dispose was never called.
        /// </summary>
        ~CabBase()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // nullUserData is true whenever no handle is allocated; freeing an unallocated
                // GCHandle throws, so this guard must stay.
                if (!nullUserData)
                {
                    this.gchUserData.Free();
                    this.nullUserData = true;
                }
                this.disposed = true;
            }
        }

        private bool disposed;
        /// <summary>
        /// Receives the err value from the finally block of every file wrapper.
        /// </summary>
        protected CabError erf;

        // Stream

        private Dictionary<IntPtr, Stream> m_streams = new Dictionary<IntPtr, Stream>();

        /// <summary>
        /// The GCHandle keeps the stream reachable while only its IntPtr is passed around; the
        /// handle stays allocated until RemoveStream frees it.
        /// </summary>
        protected IntPtr AddStream(Stream stream)
        {
            IntPtr handle = (IntPtr)GCHandle.Alloc(stream);
            m_streams.Add(handle, stream);
            return handle;
        }

        /// <summary>
        /// An unknown handle yields null, which each caller turns into its own failure value.
        /// </summary>
        protected Stream GetStream(IntPtr handle)
        {
            if (m_streams.ContainsKey(handle))
            {
                return m_streams[handle];
            } else
            {
                return null;
            }
        }

        /// <summary>
        /// For an unknown handle this returns null and frees nothing.
        /// </summary>
        protected Stream RemoveStream(IntPtr handle)
        {
            if (m_streams.ContainsKey(handle))
            {
                Stream result = m_streams[handle];
                m_streams.Remove(handle);
                ((GCHandle)handle).Free();
                return result;
            } else
            {
                return null;
            }
        }

        // Public properties

        public CabError ErrorInfo
        {
            get { return erf; }
        }

        private object userData;
        private bool nullUserData = true;
        private GCHandle gchUserData;

        public object UserData
        {
            set
            {
                if (!nullUserData)
                {
                    this.gchUserData.Free();
                    this.nullUserData = true;
                }

                this.userData = value;
                // The old handle was freed above, so reassigning does not leak; null is stored
                // without a handle.
                this.nullUserData = (this.userData == null);
                if (!nullUserData)
                {
                    this.gchUserData = GCHandle.Alloc(userData);
                }
            }
            get { return this.userData; }
        }

        // Protected methods

        // Memory allocation
        protected virtual IntPtr MemAlloc(int cb)
        {
            // AllocHGlobal throws on failure; the catch turns that into IntPtr.Zero.
            try
            {
                return Marshal.AllocHGlobal(cb);
            } catch (Exception)
            {
                return IntPtr.Zero;
            }
        }

        protected virtual void MemFree(IntPtr mem)
        {
            try
            {
                Marshal.FreeHGlobal(mem);
            } catch (Exception)
            {
            }
        }

        // Simplified file operations 
        protected virtual IntPtr FileOpen(String fileName, int oflag, int pmode)
        {
            // err is never changed here, so erf.ErrorType is set to 0 even when opening fails.
            int err = 0;

            try
            {
                FileAccess access = FileControl.FileAccessFromOFlag(oflag);
                FileMode mode = FileControl.FileModeFromOFlag(oflag);
                FileShare share = FileControl.FileShareFromPMode(pmode);

                Stream stream = OnFileOpen(fileName, access, mode, share);
                return AddStream(stream);
            } catch (Exception)
            {
                // -1 is the open-failure value; no handle is registered in that case.
                return (IntPtr)(-1);
            }
            finally
            {
                erf.ErrorType = err;
            }
        }

        // File operations 
        protected virtual IntPtr FileOpen(String fileName, int oflag, int pmode, ref Int32 err, IntPtr userData)
        {
            err = 0;

            try
            {
                FileAccess access = FileControl.FileAccessFromOFlag(oflag);
                FileMode mode = FileControl.FileModeFromOFlag(oflag);
                FileShare share = FileControl.FileShareFromPMode(pmode);

                Stream stream = OnFileOpen(fileName, access, mode, share);
                return AddStream(stream);
            } catch (Exception)
            {
                return (IntPtr)(-1);
            }
            finally
            {
                erf.ErrorType = err;
            }
        }

        /// <summary>
        /// Directories are created only for write access: for "out\a.cab" opened for writing, "out"
        /// is created first, while a bare "a.cab" has an empty directory part and skips this.
        /// </summary>
        protected virtual Stream OnFileOpen(String fileName, FileAccess fAccess, FileMode fMode, FileShare fShare)
        {
            // Make sure the directory exists             
            String sDir = Path.GetDirectoryName(fileName);
            if (((int)fAccess & (int)FileAccess.Write) != 0) // We're going to write, so may be the directory is not created yet
            {
                if ((sDir != String.Empty) && (!Directory.Exists(sDir)))
                    Directory.CreateDirectory(sDir);
            }

            return new FileStream(fileName, fMode, fAccess, fShare);
        }

        protected virtual int FileRead(IntPtr hf, byte[] buffer, int cb)
        {
            // The short overloads pass a throwaway err and IntPtr.Zero as user data to the full
            // overloads.
            int err = 0;
            return FileRead(hf, buffer, cb, ref err, IntPtr.Zero);
        }

        protected virtual int FileRead(IntPtr hf, byte[] buffer, int cb, ref int err, IntPtr userData)
        {
            err = 0;

            try
            {
                Stream stream = GetStream(hf);
                if (stream == null)
                {
                    return 0;
                }

                return OnFileRead(stream, buffer, cb);
            }
            finally
            {
                erf.ErrorType = err;
            }
        }

        protected virtual int OnFileRead(Stream stream, byte[] buffer, int cb)
        {
            try
            {
                // Read may return fewer than cb bytes; 0 means end of stream or a caught error.
                return stream.Read(buffer, 0, cb);
            } catch (Exception)
            {
                return 0;
            }
        }

        protected virtual int FileWrite(IntPtr hf, byte[] buffer, int cb)
        {
            int err = 0;
            return FileWrite(hf, buffer, cb, ref err, IntPtr.Zero);
        }

        protected virtual int FileWrite(IntPtr hf, byte[] buffer, int cb, ref int err, IntPtr userData)
        {
            err = 0;

            try
            {
                Stream stream = GetStream(hf);
                if (stream == null)
                {
                    return 0;
                }

                return OnFileWrite(stream, buffer, cb);
            } catch (Exception)
            {
                return 0;
            }
            finally
            {
                erf.ErrorType = err;
            }
        }

        protected virtual int OnFileWrite(Stream stream, byte[] buffer, int cb)
        {
            try
            {
                stream.Write(buffer, 0, cb);
                // Stream.Write either writes all cb bytes or throws, so returning cb reports a
                // full write.
                return cb;
            } catch (Exception)
            {
                return 0;
            }
        }

        protected virtual int FileClose(IntPtr hf)
        {
            int err = 0;
            return FileClose(hf, ref err, IntPtr.Zero);
        }

        protected virtual int FileClose(IntPtr hf, ref int err, IntPtr userData)
        {
            try
            {
                Stream stream = GetStream(hf);
                if (stream == null)
                {
                    return 0;
                }
                // The handle is removed before OnFileClose runs, so it is freed even if closing
                // throws and -1 is returned.
                RemoveStream(hf);                

                OnFileClose(stream);
            } catch (Exception)
            {
                return -1;
            }
            finally
            {
                erf.ErrorType = err;
            }
           
            // 0 means success, and also covers an unknown handle.
            return 0;
        }

        protected virtual void OnFileClose(Stream stream)
        {
            stream.Close();
        }

        protected virtual int FileSeek(IntPtr hf, int offset, int seektype)
        {
            int err = 0;
            return FileSeek(hf, offset, seektype, ref err, IntPtr.Zero);
        }

        protected virtual Int32 FileSeek(IntPtr hf, Int32 offset, Int32 seektype, ref Int32 err, IntPtr userData)
        {
            try
            {
                // seektype is mapped before the stream lookup, so a mapping failure also gives -1.
                SeekOrigin origin = FileControl.SeekOriginFromSeekType(seektype);
                
                Stream stream = GetStream(hf);
                if (stream == null)
                {
                    return -1;
                }
                return OnFileSeek(stream, offset, origin);
            } catch (Exception)
            {
                return -1;
            }
            finally
            {
                erf.ErrorType = err;
            }
        }

        protected virtual int OnFileSeek(Stream stream, int offset, SeekOrigin origin)
        {
            // The new position is cast to int for the callback's 32-bit return.
            return (int)stream.Seek(offset, origin);
        }
        public static void EnsureFileDirectoryExists(String fileName)
        {
            String sDir = Path.GetDirectoryName(fileName);
            if ((sDir != String.Empty) && (!Directory.Exists(sDir)))
                Directory.CreateDirectory(sDir);
        }

    }
}
