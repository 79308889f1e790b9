namespace Lantevan.Lss.Logic.Implementation.Locking
{
    using System;
    using System.Threading;

    using Logic.Locking;

    /// <summary>
    /// Блокировка, реализующая Lock через WaitHandle.
    /// </summary>
    public sealed class ThreadLock : ILock
    {
        #region Constructors

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="lockEvent">Эвент для блокирования потока.</param>
        public ThreadLock(EventWaitHandle lockEvent)
        {
            // The event is shared, not owned, so Dispose signals it and never closes it.
            this.lockEvent = lockEvent;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Снятие блокировки.
        /// </summary>
        public void Dispose()
        {
            // This signals the event, letting the next TryGetLock succeed. Disposing twice has no
            // extra effect, because the event is already signaled.
            this.lockEvent.Set();
        }

        #endregion

        /// <summary>
        /// Ограничивает одновременный доступ к ресурсу в течение одного процесса.
        /// </summary>
        private readonly EventWaitHandle lockEvent;
    }
}
