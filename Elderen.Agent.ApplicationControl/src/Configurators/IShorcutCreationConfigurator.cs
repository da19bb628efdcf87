namespace Elderen.Agent.ApplicationControl.Configurators
{
	/// <summary>
	/// A configurator that places a shortcut.
	/// </summary>
	public interface IShorcutCreationConfigurator : IConfigurator
	{
	}
}
