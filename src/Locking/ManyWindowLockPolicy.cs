namespace Lantevan.Lss.Logic.Implementation.Locking
{
    using Contracts.Tasks.Base;
    using Logic.Locking;

    /// <summary>
    /// Политика для режима работы с несколькими окнами.
    /// </summary>
    public class ManyWindowLockPolicy : ILockPolicy
    {
        #region Public Methods

        /// <summary>
        /// Нужно ли ставить блокировку.
        /// </summary>
        /// <param name="task">Задача.</param>
        /// <returns>true - если блокировка требуется.</returns>
        public bool IsLockRequired(Task task)
        {
            // Only visualizable tasks that actually show a window need the lock; bypassed tasks
            // run without it.
            return task is IVisualizableTask
                   && !((IVisualizableTask)task).ByPassVisualization;
        }

        #endregion
    }
}
