/*
 * Holds one bindable flag, IsContrast, whose setter goes through the base class's SetProperty
 * helper.
 */
using Foundation.Common;

namespace Suite.Installer.Bootstrapper.Presentation.Workflows
{
    internal sealed class HeaderOptions : NotifyPropertyChanged
    {
        private bool _isContrast;

        public bool IsContrast
        {
            get => _isContrast;
            set => SetProperty(ref _isContrast, value);
        }
    }
}
