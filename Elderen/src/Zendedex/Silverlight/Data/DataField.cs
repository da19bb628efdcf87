using System;
using System.Globalization;

namespace Zendedex.Silverlight.Data
{
	/// <summary>
	/// One value of a row: its current and original value, and whether the current value fits
	/// the column's type.
	/// </summary>
	public class DataField
	{
		private object _value;

		internal DataField(DataColumn column, object value)
		{
			Column = column;
			_value = value;
			OriginalValue = value;
			State = DataFieldState.Unchanged;
			RecalculateErrors();
		}

		internal event EventHandler ErrorsChanged;

		public DataColumn Column { get; private set; }

		public object OriginalValue { get; private set; }

		public DataFieldState State { get; private set; }

		public bool HasErrors { get; private set; }

		public object Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
				State = DataFieldState.Modified;
				RecalculateErrors();
			}
		}

		/// <summary>
		/// Converts the value to the proposed column type; a value that does not convert is kept
		/// and marked as an error.
		/// </summary>
		public void ChangeType(object proposedType)
		{
			Type type = (Type)proposedType;
			bool hasErrors = false;
			if (_value != null && !type.IsInstanceOfType(_value))
			{
				try
				{
					_value = Convert.ChangeType(_value, type, CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
					hasErrors = true;
				}
			}
			SetHasErrors(hasErrors);
		}

		/// <summary>
		/// A value that is not of the column's type is an error; null is not.
		/// </summary>
		public void RecalculateErrors()
		{
			SetHasErrors(_value != null && !Column.DataType.IsInstanceOfType(_value));
		}

		internal void AcceptChanges()
		{
			OriginalValue = _value;
			State = DataFieldState.Unchanged;
		}

		internal void RejectChanges()
		{
			_value = OriginalValue;
			State = DataFieldState.Unchanged;
			RecalculateErrors();
		}

		private void SetHasErrors(bool hasErrors)
		{
			if (HasErrors != hasErrors)
			{
				HasErrors = hasErrors;
				ErrorsChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
