/*
 * Keeps a hash-creating delegate together with an id and a name; derived factories pass all three
 * through the protected constructor, and Create simply invokes the delegate.
 */
namespace Zendedex.Security.Cryptography.Algorithms.Hashes
{
    using System;

    public abstract class BaseHashAlgorithmInstanceFactory : IHashAlgorithmInstanceFactory
    {
        private readonly Func<IHashAlgorithm> _newFunc;

        public Guid Id { get; }
        
        public string Name { get; }

        public bool IsFileOnly => false;

        protected BaseHashAlgorithmInstanceFactory(Func<IHashAlgorithm> newFunc, Guid id, string name)
        {
            _newFunc = newFunc ?? throw new ArgumentNullException(nameof(newFunc));
            
            Id = id;
            
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name cannot be null or empty.", nameof(name));
            }

            Name = name;
        }

        /// <summary>
        /// Each derived factory shown here builds a new wrapper and a new hash object on every
        /// call, so callers never share a returned instance.
        /// </summary>
        public IHashAlgorithm Create()
        {
            return _newFunc();
        }
    }
}
