/*
 * Forwards every IUIThreadScheduler member to an inner scheduler that is supplied after
 * construction. The holder starts empty and accepts exactly one scheduler through Assign. Any
 * member called before Assign throws InvalidOperationException through EnsureAssigned, so Assign
 * must run before the holder is used.
 */
using Foundation.Annotations;
using System;
using SG9KiyIbtdgGDf12qr;
using System.Threading;
using j3AmrhgkCleVTGdEwA;
using System.Threading.Tasks;

namespace Foundation.Sdk.Presentation.Threading
{
    public sealed class UIThreadSchedulerHolder : IUIThreadScheduler
    {
        /// <summary>
        /// Null until Assign is called; it is set at most once and never changes afterwards.
        /// </summary>
        private IUIThreadScheduler innerScheduler;

        public UIThreadSchedulerHolder()
        {
            TKW1L3mlUyvXmg29jA.BNPNLDAHNMNOMPPHMEEEABLHPEBGICJCINPC();
        }

        public void Assign(IUIThreadScheduler scheduler)
        {

            Check.NotNull(scheduler, z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1745569053 ^ -1745568395));

            // A second Assign throws instead of replacing the scheduler, even when the same
            // instance is passed again.
            if (innerScheduler != null)
                {
                    throw new InvalidOperationException(z2jc63fLkugS1X8Q9N.tE1kD1vbB(680939139 ^ 680937775));
                }
            innerScheduler = scheduler;
        }

        public bool CheckAccess()
        {
            EnsureAssigned();
            return innerScheduler.CheckAccess();
        }

        public T Invoke<T>(Func<T> func)
        {
            EnsureAssigned();
            return innerScheduler.Invoke(func);
        }

        public async Task<T> InvokeAsync<T>(Func<T> func, CancellationToken cancellationToken)
        {
            EnsureAssigned();

            // ConfigureAwait(false) keeps the continuation off the captured context, so finishing
            // this wrapper does not depend on the calling thread being free.
            return await innerScheduler.InvokeAsync(func, cancellationToken).ConfigureAwait(false);
        }

        public IUIThreadSchedulerFrame CreateFrame()
        {
            EnsureAssigned();
            return innerScheduler.CreateFrame();
        }

        private void EnsureAssigned()
        {
            if (innerScheduler == null)
                {
                    throw new InvalidOperationException(z2jc63fLkugS1X8Q9N.tE1kD1vbB(1360517906 ^ -620493682 ^ -1978410888));
                }
        }
    }
}
