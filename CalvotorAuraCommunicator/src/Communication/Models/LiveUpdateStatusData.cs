using System.Runtime.InteropServices;

namespace Calvotor.Aura.Communicator.Communication.Models
{
    /// <summary>
    /// One step of a live update, handed by value to the status callback: the step's code
    /// (21 ends the run, 0 and 1 before it tell success or failure), what was updated, and its text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct LiveUpdateStatusData
    {
        public int SuccessError;

        public UpdateMessages UpdateStatus;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string Message;

        public string GetMessage() => string.IsNullOrEmpty(Message) ? UpdateStatus.ToString() : Message;

        public override string ToString() => $"{nameof(SuccessError)}={SuccessError}, {UpdateStatus}, {Message}";
    }
}
