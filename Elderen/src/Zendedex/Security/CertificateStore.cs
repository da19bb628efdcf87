/*
 * Wraps an already opened X509Store behind ICertificateStore. Each X509Certificate2 it returns is
 * turned into a new Certificate2. For Add and Remove, NativeCertificate is cast back to
 * X509Certificate2. Dispose closes the store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;


namespace Zendedex.Security
{
	public class CertificateStore : ICertificateStore, IDisposable
	{
        private readonly X509Store _store;


		public IEnumerable<ICertificate2> Certificates
		{
			// The store's collection is read when the getter runs, but the Certificate2 wrappers
			// are built lazily, and built again on every enumeration of the returned sequence.
			get { return _store.Certificates.OfType<X509Certificate2>().Select(nc => new Certificate2(nc)); }
		}


		public CertificateStore(X509Store store)
		{
            this._store = store;
        }


		public IEnumerable<ICertificate2> FindByThumbprint(string thumbprint, bool validOnly)
		{
			if (string.IsNullOrEmpty(thumbprint))
			{
				throw new ArgumentException("thumbprint cannot be null or empty", nameof(thumbprint));
			}

			// When validOnly is true, Find keeps only certificates that pass chain validation. No
			// match gives an empty sequence, not null.
			return _store.Certificates
				.Find(X509FindType.FindByThumbprint, thumbprint, validOnly)
					.OfType<X509Certificate2>()
					.Select(nc => new Certificate2(nc));
		}
		public void Dispose()
		{
			_store.Close();
		}
		public void Remove(ICertificate2 certificate)
		{
			if (certificate == null)
			{
				throw new ArgumentNullException(nameof(certificate));
			}
			_store.Remove((X509Certificate2)certificate.NativeCertificate);
		}

		public void Add(ICertificate2 certificate)
		{
			if (certificate == null)
			{
				throw new ArgumentNullException(nameof(certificate));
			}
			// Add and Remove change the underlying system store, so the store must have been
			// opened with write access. The factory's two-argument GetStore opens it ReadOnly,
			// which makes these calls fail.
			_store.Add((X509Certificate2)certificate.NativeCertificate);
		}
	}
}
