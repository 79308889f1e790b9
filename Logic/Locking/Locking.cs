using System;
using Lantevan.Lss.Contracts.Tasks.Base;

namespace Lantevan.Lss.Logic.Locking
{
    /// <summary>
    /// Блокировка на время выполнения задачи; снимается в Dispose.
    /// </summary>
    public interface ILock : IDisposable
    {
    }

    public interface ILocker
    {
        ILock TryGetLock(Task task);
    }

    public interface ILockPolicy
    {
        bool IsLockRequired(Task task);
    }
}
