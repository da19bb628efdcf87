/*
 * Wraps a CryptoAPI provider context. Create acquires a verify-only PROV_RSA_FULL context, hands
 * the raw handle to a SafeCryptHandle and returns a context object that owns it. The internal
 * Handle property exposes the raw pointer, which stays usable only until Dispose or the finalizer
 * closes the safe handle.
 */
namespace Elderen.Security.Cryptography {
    using System;
    using System.Security.Cryptography;

    public class CryptographyContext : IDisposable {
        #region private class variables

        private SafeCryptHandle _hCrypt = null;
        private bool disposed = false;

        #endregion

        #region private constructors

        internal CryptographyContext(SafeCryptHandle hCrypt) {
            _hCrypt = hCrypt;
        }

        #endregion

        #region Destructor

        /// <summary>
        /// 
        /// Finalizer
        /// 
        /// </summary>
        ~CryptographyContext() {
            Dispose(false);

        }

        #endregion

        #region IDisposable Interface

        //Implement IDisposable
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            // The flag makes repeated Dispose calls do nothing, and the IsClosed check skips a
            // handle already closed elsewhere.
            if (!this.disposed) {

                // Disposal occurs here

                if (!_hCrypt.IsClosed) {
                    _hCrypt.Close();
                }

                this.disposed = true;

            }
        }

        #endregion

        #region Public Properties
        internal IntPtr Handle { get { return _hCrypt.DangerousGetHandle(); } }
        #endregion

        #region Public Static Factory methods
        public static CryptographyContext Create() {
            IntPtr hCryptInternal;
            hCryptInternal = new IntPtr();

            // Null container and provider names with CRYPT_VERIFYCONTEXT request an ephemeral
            // context with no key container; on failure the last Win32 error becomes the
            // exception's HRESULT.
            bool ret = CAPISafe.CryptAcquireContext(ref hCryptInternal, null, null,
                CAPISafe.PROV_RSA_FULL,
                CAPISafe.CRYPT_VERIFYCONTEXT);

            if (!ret) {
                throw new CryptographicException(System.Runtime.InteropServices.Marshal.GetHRForLastWin32Error());
            }

            SafeCryptHandle hCrypt = new SafeCryptHandle(hCryptInternal);
            
            return new CryptographyContext(hCrypt);
        }
        #endregion
    }
}
