/*
 * A VpnNode variant whose carrier can be replaced after construction through UpdateCarrier; it
 * reports itself as not automatic and has an empty server representation.
 */
namespace Backend.UserApi.Model.Nodes
{
    public class OptimalLocationNode : VpnNode
    {
        public OptimalLocationNode() {}

        public OptimalLocationNode(Carrier carrier) : base(carrier) {}

        public override bool IsAutomatic => false;
        
        public override string ServerRepresentation => string.Empty;

        public void UpdateCarrier(Carrier carrier)
        {
            Carrier = carrier;
        }
    }
}
