/*
 * Declares one operation that applies a boolean JIT elevation setting.
 */
namespace Elderen.Agent.ApplicationControl
{
    public interface IRegisterAllowJITElevationConfigurator
    {
        void Configure(bool allowJITElevation);
    }
}
