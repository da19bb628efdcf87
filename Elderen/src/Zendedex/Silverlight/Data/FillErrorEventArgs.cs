/*
 * Carries a table, a row's values, an exception and a Continue flag to a FillErrorEventHandler. A
 * null values array is replaced by an empty one, so Values never returns null.
 */
using System;

namespace Zendedex.Silverlight.Data
{
    public class FillErrorEventArgs : EventArgs
    {
        private bool _continueFlag;
        private DataTable _dataTable;
        private Exception _errors;
        private object[] _values;

        public FillErrorEventArgs(DataTable dataTable, object[] values)
        {
            _dataTable = dataTable;
            _values = values;

            if (_values == null)
            {
                _values = new object[0];
            }
        }

        public bool Continue
        {
            get
            {
                return _continueFlag;
            }
            set
            {
                _continueFlag = value;
            }
        }

        public DataTable DataTable
        {
            get
            {
                return _dataTable;
            }
        }

        public Exception Errors
        {
            get
            {
                return _errors;
            }
            set
            {
                _errors = value;
            }
        }

        public object[] Values
        {
            get
            {
                // Each read returns a fresh shallow copy, so changing the array does not change
                // the stored values, although the element objects are shared.
                object[] results = new object[_values.Length];

                for (int x = 0; x < _values.Length; x++)
                {
                    results[x] = _values[x];
                }

                return results;
            }
        }
    }

}
