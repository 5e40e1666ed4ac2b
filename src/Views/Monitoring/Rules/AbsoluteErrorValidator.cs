/*
 * Rule that reports every sample as invalid, naming its channel and its sample's runtime type.
 */
using DaldeDor.Interfaces;

namespace DaldeDor.UI.Views.Monitoring.Rules
{
    public class AbsoluteErrorValidator : IMonitoringRule
    {
        public IValidationResult Validate(IMonitoringSample sample)
            => new ValidationResult(false, $"{sample.Channel} {sample.Sample.GetType().Name} 에러가 발생했습니다.");
    }
}
