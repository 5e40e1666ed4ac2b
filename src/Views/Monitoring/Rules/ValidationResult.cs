/*
 * Pairs a validity flag with error text, set by the constructor or an initializer and read-only
 * afterwards.
 */
using DaldeDor.Interfaces;

namespace DaldeDor.UI.Views.Monitoring.Rules
{
    public class ValidationResult : IValidationResult
    {
        public bool IsValid { get; init; }
        public string Error { get; init; }

        public ValidationResult(bool isValid, string error)
        {
            IsValid = isValid;
            Error = error;
        }
    }
}
