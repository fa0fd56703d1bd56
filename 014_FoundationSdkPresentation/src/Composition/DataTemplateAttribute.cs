/*
 * Attribute for classes that records a view model contract type, rejects null when constructed,
 * and exposes the type read-only through ViewModelContract.
 */
using Foundation.Annotations;
using System;
using SG9KiyIbtdgGDf12qr;
using j3AmrhgkCleVTGdEwA;

namespace Foundation.Sdk.Presentation.Composition
{
    /// <summary>
    /// Inherited = false means subclasses of a marked class do not carry the attribute unless they
    /// are marked themselves.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]

    public sealed class DataTemplateAttribute : Attribute
    {
        private readonly Type viewModelContract;

        public DataTemplateAttribute(Type viewModelContract)
        {
            TKW1L3mlUyvXmg29jA.BNPNLDAHNMNOMPPHMEEEABLHPEBGICJCINPC();
            this.viewModelContract = Check.NotNull(viewModelContract, z2jc63fLkugS1X8Q9N.tE1kD1vbB(1986527132 ^ 373938359 ^ 1613639595));
        }

        public Type ViewModelContract
        {
            get => viewModelContract;
        }
    }
}
