namespace Foundation.Tracking.Gpr
{
    public static class GprDefs
    {
        /// <summary>
        /// Target name identifying GPR as an analytics destination.
        /// </summary>
        public const string Target = "Gpr";
    }
}
