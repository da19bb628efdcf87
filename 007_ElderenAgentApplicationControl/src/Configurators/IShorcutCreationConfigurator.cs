namespace Elderen.Agent.ApplicationControl.Configurators
{
	/// <summary>
	/// A configurator that places a shortcut: where the .lnk goes and what it points at.
	/// </summary>
	public interface IShorcutCreationConfigurator : IConfigurator
	{
		string FinalShortcutFileWithPath { get; }
		string FinalShortcutTargetWithPath { get; }
	}
}
