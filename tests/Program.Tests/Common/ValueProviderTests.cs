using System.Collections.Generic;
using Foundation.Common;
using Foundation.Common.Data;
using Xunit;

namespace Program.Tests.Common
{
    public class ValueProviderTests
    {
        [Fact]
        public void AValuableFromTheCatalogReportsEachChangeOnce()
        {
            var catalog = new ValueProviderCatalog();
            catalog.Register<Bool>("Connected", Valuable.Create(Bool.False));

            Assert.True(catalog.Get<Bool>("Connected").TryGetValuable(out var connected));
            var changes = new List<bool>();
            connected.ValueChanged += (_, e) => changes.Add((bool)e.Value);

            connected.Value = Bool.True;
            // Setting the same value again raises no event, so changes holds only true, then
            // false.
            connected.Value = Bool.True;
            connected.Value = Bool.False;

            Assert.Equal(new[] { true, false }, changes);
        }

        [Fact]
        public void AChildCatalogFallsBackToItsParentAndTheParentLocksOnFirstRead()
        {
            var parent = new ValueProviderCatalog();
            parent.Register("Location", Valuable.Create("de"));
            var child = ValueProviderCatalog.CreateChild(parent);
            child.Register("Protocol", Valuable.Create("WireGuard"));

            // Location comes from the parent, and Protocol only from the child.
            Assert.Equal("de", child.Get<string>("Location").Value);
            Assert.Equal("WireGuard", child.Get<string>("Protocol").Value);
            // A name found in neither catalog gives false instead of throwing.
            Assert.False(child.TryGet<string>("Unknown", out _));
            // The child's read of Location locked the parent, so a later Register on it throws.
            Assert.Throws<System.InvalidOperationException>(() => parent.Register("Late", Valuable.Create("x")));
        }

        [Fact]
        public void AReadOnlyViewKeepsReportingAfterAHandlerIsRemovedTwice()
        {
            var source = Valuable.Create("de");
            var view = source.AsReadOnly();
            var changes = new List<string>();
            System.EventHandler<ValueEventArgs<string>> other = (_, e) => { };
            view.ValueChanged += (_, e) => changes.Add(e.Value);
            view.ValueChanged += other;

            // A second removal of a handler that is already gone must not take off another one.
            // The first handler still gets "gb".
            view.ValueChanged -= other;
            view.ValueChanged -= other;
            source.Value = "gb";

            Assert.Equal(new[] { "gb" }, changes);
        }
    }
}
