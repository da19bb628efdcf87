// Stand-in for Windows PowerShell's System.Management.Automation (not the real thing): the type of
// a switch parameter (-Name without a value).

namespace System.Management.Automation
{
	public struct SwitchParameter
	{
		private readonly bool _isPresent;

		public SwitchParameter(bool isPresent)
		{
			_isPresent = isPresent;
		}

		public static SwitchParameter Present => new SwitchParameter(true);

		public bool IsPresent => _isPresent;

		public bool ToBool() => _isPresent;

		public static implicit operator bool(SwitchParameter switchParameter) => switchParameter._isPresent;

		public static implicit operator SwitchParameter(bool value) => new SwitchParameter(value);

		public override string ToString() => _isPresent.ToString();
	}
}
