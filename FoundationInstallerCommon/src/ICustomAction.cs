using Microsoft.Deployment.WindowsInstaller;

namespace Foundation.Installer.Common
{
    ///<summary>
    /// CA entry point class
    /// </summary>
    public interface ICustomAction
    {
        ///<summary>
        /// CA entry point method
        /// </summary>
        ActionResult Execute();
    }
}
