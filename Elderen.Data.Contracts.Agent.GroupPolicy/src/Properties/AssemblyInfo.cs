using Elderen.Serialization;

// The data contracts of this assembly are registered with the SerializationFactory, so that
// client items and events naming them by their XML root deserialize.
[assembly: SerializationFactoryAssembly]
