/*
 * Checks that one visual task holding the lock makes another visual task fail, even through a
 * separate Locker instance, so the lock is not kept per instance. Bypassed tasks are not blocked,
 * and the lock can be taken again once released.
 */
using System;
using Lantevan.Lss.Contracts.Tasks;
using Lantevan.Lss.Logic.Implementation.Locking;
using Xunit;

namespace Lss.Tests
{
    public class LockerTests
    {
        [Fact]
        public void SecondVisualTaskIsRefusedWhileTheFirstHoldsTheLock()
        {
            // The finally block releases this lock even if an assertion fails, so later tests can
            // lock.
            var first = new Locker(new ManyWindowLockPolicy()).TryGetLock(new SignTask());
            try
            {
                var error = Assert.Throws<InvalidOperationException>(() => new Locker(new ManyWindowLockPolicy()).TryGetLock(new EncryptTask()));
                Assert.Contains("выполняется другая операция", error.Message);

                // A bypassed task shows no window and takes no lock.
                new Locker(new ManyWindowLockPolicy()).TryGetLock(new SignTask { ByPassVisualization = true }).Dispose();
            }
            finally
            {
                first.Dispose();
            }

            // Once the first lock is disposed, a new task must get the lock without error.
            new Locker(new ManyWindowLockPolicy()).TryGetLock(new EncryptTask()).Dispose();
        }
    }
}
