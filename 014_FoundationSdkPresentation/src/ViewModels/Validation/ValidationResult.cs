namespace Foundation.Sdk.Presentation.ViewModels.Validation
{
  /// <summary>
  /// Represents a validation result, whether it was successful or contains an error.
  /// </summary>
  public record ValidationResult
  {
    public static readonly ValidationResult Valid = new ValidationResult();

    private readonly string _error;

    private ValidationResult()
    {
      _error = string.Empty;
    }

    /// <param name="error">Validation error that shall be show to the user.</param>
    public ValidationResult(string error)
    {
      _error = error;
    }

    public bool IsValid
    {
      // Record equality compares _error, so any result whose error equals Valid's counts as valid.
      get { return this == Valid; }
    }

    public string Error
    {
      get { return _error; }
    }
  }
}
