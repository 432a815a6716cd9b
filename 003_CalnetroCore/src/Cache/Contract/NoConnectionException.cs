namespace Calnetro.Core.Cache.Contract
{
    using System;

    /// <summary>
    /// Gets thrown when there is no connection in <see cref="Calnetro.Core.Cache.Contract.ISynchronizationDelegate" />.
    /// </summary>
    public class NoConnectionException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Calnetro.Core.Cache.Contract.NoConnectionException" /> class.
        /// </summary>
        public NoConnectionException()
            : base()
        {
        }
    }

    /// <summary>
    /// Gets thrown when there is an exception in <see cref="Calnetro.Core.Cache.Contract.ISynchronizationDelegate" /> .
    /// </summary>
    public class SynchronizationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Calnetro.Core.Cache.Contract.SynchronizationException" /> class.
        /// </summary>
        public SynchronizationException()
            : base()
        {
        }
    }

    /// <summary>
    /// Gets thrown when a sync is cancelled in <see cref="Calnetro.Core.Cache.Contract.ISynchronizationDelegate" />.
    /// </summary>
    public class SyncCancelException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Calnetro.Core.Cache.Contract.SyncCancelException" /> class.
        /// </summary>
        public SyncCancelException()
            : base()
        {
        }
    }
}
