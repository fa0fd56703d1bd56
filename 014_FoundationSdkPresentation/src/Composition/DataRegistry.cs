/*
 * Keeps a one-to-one lookup from a data contract type to the template type registered for it. Map
 * fills it and TryGetDataTemplateType reads it through the same dictionary, so a lookup sees only
 * pairs mapped before it.
 */
using Foundation.Annotations;
using System;
using SG9KiyIbtdgGDf12qr;
using System.Collections.Generic;
using j3AmrhgkCleVTGdEwA;
using System.Diagnostics.CodeAnalysis;

namespace Foundation.Sdk.Presentation.Composition
{
    public sealed class DataRegistry : IDataTemplateRegistry
    {
        private readonly Dictionary<Type, Type> mappings;

        public DataRegistry()
        {
            TKW1L3mlUyvXmg29jA.BNPNLDAHNMNOMPPHMEEEABLHPEBGICJCINPC();
            mappings = new Dictionary<Type, Type>();
        }

        public void Map(Type dataContract, Type dataTemplateType)
        {

            Check.NotNull(dataContract, z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1654181671 ^ -1654179635));

            Check.NotNull(dataTemplateType, z2jc63fLkugS1X8Q9N.tE1kD1vbB(708804837 ^ 708806869));
            // Dictionary.Add throws ArgumentException when the same contract is mapped a second
            // time, so each contract keeps at most one template type.
            mappings.Add(dataContract, dataTemplateType);
        }

        public bool TryGetDataTemplateType(Type dataTemplateContract, [MaybeNullWhen(false)] ref Type dataTemplateType)
        {

            Check.NotNull(dataTemplateContract, z2jc63fLkugS1X8Q9N.tE1kD1vbB(-952769479 ^ -952767379));
            // Returns false and leaves dataTemplateType at its default when the contract was never
            // mapped.
            return mappings.TryGetValue(dataTemplateContract, out dataTemplateType);
        }
    }
}
