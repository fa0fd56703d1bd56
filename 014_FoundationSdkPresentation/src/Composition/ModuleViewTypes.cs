/*
 * Wraps a collection of view types supplied at construction, and EnumerateViews hands back that
 * same collection instance without copying or filtering it.
 */
using Foundation.Annotations;
using System;
using SG9KiyIbtdgGDf12qr;
using System.Collections.Generic;
using j3AmrhgkCleVTGdEwA;

namespace Foundation.Sdk.Presentation.Composition
{
    public sealed class ModuleViewTypes : IModuleViewTypes
    {
        private readonly IReadOnlyCollection<Type> viewTypes;

        public ModuleViewTypes(IReadOnlyCollection<Type> viewTypes)
        {

            TKW1L3mlUyvXmg29jA.BNPNLDAHNMNOMPPHMEEEABLHPEBGICJCINPC();
            // Null is rejected here, but an empty collection is accepted and simply enumerates
            // nothing.
            Check.NotNull(viewTypes, z2jc63fLkugS1X8Q9N.tE1kD1vbB(~66303958 ^ -66305905));
            this.viewTypes = viewTypes;
        }

        public IReadOnlyCollection<Type> EnumerateViews()
        {
            return viewTypes;
        }
    }
}
