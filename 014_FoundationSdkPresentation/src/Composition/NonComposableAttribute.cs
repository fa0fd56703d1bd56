/*
 * Marker attribute with no data; ViewModelsComponent skips transient registration for marked view
 * models but still maps their contracts.
 */
using System;
using j3AmrhgkCleVTGdEwA;

namespace Foundation.Sdk.Presentation.Composition
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class NonComposableAttribute : Attribute
    {
        public NonComposableAttribute()
        {
            TKW1L3mlUyvXmg29jA.BNPNLDAHNMNOMPPHMEEEABLHPEBGICJCINPC();
        }
    }
}
