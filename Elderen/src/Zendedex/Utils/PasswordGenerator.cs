/*
 * Builds random passwords by drawing one cryptographically random byte per character and mapping
 * it into a PasswordCharset pool, while recording which character sets appeared. Generate wraps
 * GenerateInternal in a retry loop that draws whole new candidates until the required sets all
 * appear, bounded by the optional iteration cap. The factory resolves a pool from set flags and
 * passes the other settings through unchanged. Each generator creates its own random-number
 * provider and releases it in Dispose.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Zendedex.Utils
{
    public class PasswordGenerator
        : IPasswordGenerator, IDisposable
    {
        /// <summary>
        /// Random source owned by this instance and disposed in Dispose.
        /// </summary>
        protected readonly RNGCryptoServiceProvider _csp;
        protected readonly PasswordCharset _charset;
        /// <summary>
        /// Sets that every accepted password must contain; null accepts the first candidate drawn.
        /// </summary>
        protected readonly PasswordCharsets? _required;
        /// <summary>
        /// Cap on redraws after the first candidate; null means no cap.
        /// </summary>
        protected readonly int? _maxIterations;

        /// <summary>
        /// required must be a subset of charset.Charsets. For example, a pool of Upper|Lower with
        /// required Upper|Numbers throws. maxIterations is checked only when required is set.
        /// </summary>
        public PasswordGenerator( PasswordCharset charset, PasswordCharsets? required, int? maxIterations )
        {
            _csp = new RNGCryptoServiceProvider();

            _charset = charset ?? throw new ArgumentNullException( nameof( charset ) );
            _required = required;
            _maxIterations = maxIterations;

            if( required.HasValue )
            {
                // Subset test: masking the pool's flags with required leaves required unchanged
                // only if every required flag is in the pool.
                if( (charset.Charsets & required.Value) != required.Value )
                {
                    throw new ArgumentException( "The set of required charsets cannot be larger that the requested charsets", nameof( required ) );
                }

                if( maxIterations.HasValue && maxIterations.Value < 1 )
                {
                    throw new ArgumentException( "The maximum number of iterations cannot be less than one." );
                }
            }
        }

        public void Dispose()
        {
            _csp.Dispose();

            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Draws whole candidates and accepts one only when the sets it used include every set in
        /// _required. With maxIterations 3, up to four candidates are drawn before the throw. Without
        /// maxIterations, the loop runs until a match.
        /// </summary>
        public virtual IPasswordGenerationResult Generate( int length )
        {
            // For example, with required sets and a pool of three sets, length 2 throws here
            // before any draw.
            if( _required.HasValue && length < _charset.CharsetsCount )
            {
                throw new ArgumentException( "The password length cannot be less than the number of available character sets", nameof(length) );
            }

            int iterations = 0;
            do
            {
                var r = GenerateInternal( length );

                if( !_required.HasValue )
                {
                    return r;
                }

                if( (r.Charsets & _required.Value) == _required.Value )
                {
                    return r;
                }

                if( _maxIterations.HasValue )
                {
                    ++iterations;

                    if( iterations > _maxIterations.Value )
                    {
                        break;
                    }
                }
            }
            while( true );

            // Reached only through the break above, once the count of redraws passes the cap.
            throw new Exception( "Exceeded max iterations attempting to generate password." );
        }

        protected virtual IPasswordGenerationResult GenerateInternal(int length)
        {
            // Generate calls this for every candidate, so a length below one fails here on the
            // first draw.
            if (length < 1)
            {
                throw new ArgumentException("Password length must be at least one", nameof(length));
            }

            byte[] data = new byte[length];
            _csp.GetBytes(data);

            PasswordCharsets usedCharsets = PasswordCharsets.None;
            StringBuilder password = new StringBuilder();
            for( int i = 0; i < data.Length; i++ )
            {
                // Maps a byte of 0 to 255 into the pool: with 62 entries, byte 200 gives index 200
                // % 62 = 14.
                int idx = data[i] % _charset.Count;

                var entry = _charset[idx];

                password.Append( entry.Char );
                // Accumulates the flags of every set drawn, which Generate tests against the
                // required sets.
                usedCharsets |= entry.Charset;
            }

            return new PasswordGenerationResult
            {
                Charsets = usedCharsets,
                Password = password.ToString()
            };
        }
    }

    public class PasswordGeneratorFactory
        : IPasswordGeneratorFactory
    {
        public PasswordGeneratorFactory()
        {
        }

        public virtual IPasswordGenerator Create( PasswordCharsets charsets, PasswordCharsets? requiredCharsets = null, int? maxIterations = null )
        {
            // Resolves the character pool for the requested flags; the constructor then checks the
            // required sets against it.
            var charset = PasswordCharset.GetCharset( charsets );
            return new PasswordGenerator( charset, requiredCharsets, maxIterations );
        }
    }
}
