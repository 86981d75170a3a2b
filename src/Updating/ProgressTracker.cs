using System;
using Launcher.Launcher.Runtime.Data;

namespace Launcher.Core
{
    /// <summary>
    /// Counts the bytes of a running operation and hands a new ProgressState on whenever the
    /// whole percent changes, and at the end.
    /// </summary>
    public class ProgressTracker
    {
        private readonly object _gate = new object();
        private long _processed;
        private long _total;
        private string _message;
        private int _lastPercent = -1;

        public event Action<ProgressState> ProgressChanged;

        public void Start(long totalBytes, string message)
        {
            lock (_gate)
            {
                _processed = 0;
                _total = totalBytes;
                _message = message;
                _lastPercent = -1;
            }
            Report(0);
        }

        public void Report(long bytes)
        {
            ProgressState state;
            lock (_gate)
            {
                _processed += bytes;
                state = new ProgressState(_processed, _total, _message);
                if (state.Percent == _lastPercent && _processed < _total)
                {
                    return;
                }
                _lastPercent = state.Percent;
            }
            ProgressChanged?.Invoke(state);
        }
    }
}
