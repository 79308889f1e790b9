namespace Lantevan.Lss.Logic.Implementation.Locking
{
    using System;
    using System.Threading;

    using Contracts.Tasks.Base;
    using Logic.Locking;

    /// <summary>
    /// Класс для выставления блокировок в процессе обработки задач.
    /// </summary>
    public sealed class Locker : ILocker
    {
        /// <summary>
        /// Ограничивает одновременный доступ к ресурсу в течение одного процесса.
        /// </summary>
        private static readonly AutoResetEvent lockEvent = new AutoResetEvent(true);

        /// <summary>
        /// Политика блокировки.
        /// </summary>
        private readonly ILockPolicy lockPolicy;

        /// <summary>
        /// These fields are per instance and are rewritten on each call, so one Locker must not be
        /// shared by concurrent TryGetLock calls.
        /// </summary>
        private bool needThreadLock;

        private bool lockAcquired;

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="lockPolicy">Политика блокировок.</param>
        public Locker(ILockPolicy lockPolicy)
        {
            this.lockPolicy = lockPolicy;
        }

        /// <summary>
        /// Пытается получить блокировку или бросает исключение.
        /// </summary>
        /// <param name="task">Задача.</param>
        /// <returns>блокировка.</returns>
        public ILock TryGetLock(Task task)
        {
            this.CheckNeedThreadLock(task);
            // The static event is shared by every Locker in the process, so only one visualized
            // task runs at a time.
            this.AcquireLock();
            // This throws at once rather than waiting when the lock is busy.
            this.ThrowIfNoLockAcquired();

            return this.CreateLock();
        }

        private void AcquireLock()
        {
            if (this.needThreadLock)
            {
                this.AcquireThreadLock();
            }
            else
            {
                this.lockAcquired = true;
            }
        }

        private void AcquireThreadLock()
        {
            // A zero timeout makes this a try: it takes the event if it is signaled and never
            // blocks.
            this.lockAcquired = lockEvent.WaitOne(TimeSpan.Zero);
        }

        private void CheckNeedThreadLock(Task task)
        {
            this.needThreadLock = this.lockPolicy.IsLockRequired(task);
        }

        private ILock CreateLock()
        {
            if (this.needThreadLock)
            {
                // The caller owns the returned lock and must dispose it, or the event stays
                // unsignaled and all later visualized tasks fail.
                return new ThreadLock(lockEvent);
            }

            return new NoLock();
        }

        private void ThrowIfNoLockAcquired()
        {
            if (!this.lockAcquired)
            {
                throw new InvalidOperationException("Невозможно выполнить операцию, т.к. выполняется другая операция.");
            }
        }
    }
}
