/*
 * Registers UIThreadSchedulerHolder as the single IUIThreadScheduler. Consumers therefore receive
 * a holder that must be given a real scheduler through Assign before any of its members can be
 * used.
 */
using Foundation.Annotations;
using Foundation.Composition;
using SG9KiyIbtdgGDf12qr;
using j3AmrhgkCleVTGdEwA;

namespace Foundation.Sdk.Presentation.Threading
{
    public sealed class PresentationThreadingComponent : ICompositionComponent
    {
        public PresentationThreadingComponent()
        {
            TKW1L3mlUyvXmg29jA.BNPNLDAHNMNOMPPHMEEEABLHPEBGICJCINPC();
        }

        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, z2jc63fLkugS1X8Q9N.tE1kD1vbB(unchecked(-(-951126701)) ^ 951126851));

            registrar.RegisterSingleton<IUIThreadScheduler, UIThreadSchedulerHolder, UIThreadSchedulerHolder>(false);
        }
    }
}
