using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Threading;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

namespace Elderen.Win32
{
    /// <summary>
    /// Raises <see cref="RegChanged"/> on a background thread when the watched key changes, once
    /// <see cref="EnableRaisingEvents"/> is set. On Windows it waits on RegNotifyChangeKeyValue;
    /// under Mono, whose registry is emulated, or when the key cannot be opened or watched, it polls the key's
    /// values and subkey names instead.
    /// </summary>
    public sealed class RegistryWatcher : IDisposable
    {
        private const int PollIntervalMilliseconds = 1000;

        private readonly RegistryKey _hive;
        private readonly string _subKeyName;
        private ManualResetEvent _stop;
        private Thread _thread;

        public event EventHandler RegChanged;

        public RegChangeNotifyFilter NotifyFilter { get; set; } = RegChangeNotifyFilter.Key | RegChangeNotifyFilter.Value;

        /// <param name="keyName">The full key name with its hive, e.g. HKEY_LOCAL_MACHINE\SOFTWARE\Elderen.</param>
        public RegistryWatcher(string keyName)
        {
            string[] parts = keyName.Split(new char[] { '\\' }, 2);
            _hive = RegistryExtensions.GetRootKey(parts[0]);
            _subKeyName = parts.Length > 1 ? parts[1] : string.Empty;
        }

        public bool EnableRaisingEvents
        {
            get { return _thread != null; }
            set
            {
                if (value == (_thread != null))
                    return;
                if (value)
                {
                    _stop = new ManualResetEvent(false);
                    // Returns once the watch is in place, so every later change is reported.
                    using (var armed = new ManualResetEventSlim(false))
                    {
                        _thread = new Thread(() => Watch(armed)) { IsBackground = true, Name = "RegistryWatcher " + _subKeyName };
                        _thread.Start();
                        armed.Wait();
                    }
                }
                else
                {
                    _stop.Set();
                    if (_thread != Thread.CurrentThread)
                        _thread.Join();
                    _thread = null;
                    // The watcher thread disposes the event when it ends: it may still be running here
                    // when a RegChanged handler turns the watcher off.
                    _stop = null;
                }
            }
        }

        private void Watch(ManualResetEventSlim armed)
        {
            using (var stop = _stop)
            {
                Watch(stop, armed);
            }
        }

        private void Watch(ManualResetEvent stop, ManualResetEventSlim armed)
        {
            RegistryKey key = Type.GetType("Mono.Runtime") == null ? _hive.OpenSubKey(_subKeyName, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ReadKey) : null;
            if (key == null)
            {
                Poll(stop, armed);
                return;
            }
            using (key)
            using (var changed = new AutoResetEvent(false))
            {
                while (true)
                {
                    int error = RegNotifyChangeKeyValue(key.Handle, false, NotifyFilter, changed.SafeWaitHandle, true);
                    if (error != 0)
                    {
                        Poll(stop, armed);
                        return;
                    }
                    armed?.Set();
                    armed = null;
                    if (WaitHandle.WaitAny(new WaitHandle[] { stop, changed }) == 0)
                        return;
                    RegChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private void Poll(ManualResetEvent stop, ManualResetEventSlim armed)
        {
            string last = ReadState();
            armed?.Set();
            while (!stop.WaitOne(PollIntervalMilliseconds))
            {
                string current = ReadState();
                if (current != last)
                {
                    last = current;
                    RegChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// What the filter lets the poll see of the key; null while the key does not exist.
        /// </summary>
        private string ReadState()
        {
            using (var key = _hive.OpenSubKey(_subKeyName))
            {
                if (key == null)
                    return null;
                string state = string.Empty;
                if ((NotifyFilter & RegChangeNotifyFilter.Key) != 0)
                    state += string.Join("\n", key.GetSubKeyNames()) + "\0";
                if ((NotifyFilter & RegChangeNotifyFilter.Value) != 0)
                    state += string.Join("\n", key.GetValueNames().Select(name => name + "=" + Format(key.GetValue(name))));
                return state;
            }
        }

        private static string Format(object value)
        {
            if (value is string[] strings)
                return string.Join("\0", strings);
            if (value is byte[] bytes)
                return BitConverter.ToString(bytes);
            return Convert.ToString(value);
        }

        public void Dispose()
        {
            EnableRaisingEvents = false;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegNotifyChangeKeyValue(SafeRegistryHandle hKey, bool bWatchSubtree, RegChangeNotifyFilter dwNotifyFilter, SafeWaitHandle hEvent, bool fAsynchronous);
    }
}
