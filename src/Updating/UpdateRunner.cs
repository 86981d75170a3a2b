using System;
using System.Collections.Generic;

namespace Launcher.Core
{
    /// <summary>
    /// A step of the update that the context runs.
    /// </summary>
    public interface IUpdateStep
    {
        void Perform();
    }

    /// <summary>
    /// Runs the registered steps in order and tells after each one; stops when a step left the
    /// context dirty (files replaced, restart needed).
    /// </summary>
    public class UpdateRunner
    {
        private readonly List<IUpdateStep> _steps = new List<IUpdateStep>();
        private readonly UpdatingContextBase _context;

        public UpdateRunner(UpdatingContextBase context)
        {
            _context = context;
        }

        public event EventHandler<IUpdateStep> PerformedStep;

        public void Register(IUpdateStep step)
        {
            _steps.Add(step);
        }

        /// <summary>
        /// True when every step ran and none left the context dirty.
        /// </summary>
        public bool Run()
        {
            foreach (IUpdateStep step in _steps)
            {
                step.Perform();
                PerformedStep?.Invoke(this, step);
                if (_context.IsDirty(out _, out _))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
