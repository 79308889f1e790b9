namespace Lantevan.Lss.Logic.Implementation.Locking
{
    using Logic.Locking;

    /// <summary>
    /// Блокировка, которая ничего не делает.
    /// </summary>
    public class NoLock : ILock
    {
        #region IDisposable Members

        /// <summary>
        /// Dispose method.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
