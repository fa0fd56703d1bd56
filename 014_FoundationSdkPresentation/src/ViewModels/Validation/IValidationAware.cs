using System.ComponentModel;

namespace Foundation.Sdk.Presentation.ViewModels.Validation
{
    /// <summary>
    /// A view model that validates its properties and reports whether they are all valid.
    /// </summary>
    public interface IValidationAware : INotifyDataErrorInfo, INotifyPropertyChanged
    {
        bool IsValid { get; }

        void Validate();
    }
}
