/*
 * Forwards log calls to the wrapped logger only while the condition holds.
 */
using Foundation.Annotations;

namespace Foundation.Installer.Common.Logging
{
    internal sealed class ConditionalLoggerDecorator : ILogger
    {
        private readonly ILogger _decoratee;

        private readonly ICondition _condition;

        public ConditionalLoggerDecorator(ILogger decoratee, ICondition condition)
        {
            _decoratee = Check.NotNull(decoratee, nameof(decoratee));

            _condition = Check.NotNull(condition, nameof(condition));
        }

        public void Log(string message)
        {
            // The condition is read again on every call, so logging switches on or off as soon as
            // Condition changes, with no need to rebuild the decorator.
            if (_condition.Condition)
            {
                _decoratee.Log(message);
            }
        }

        public void Log(string format, params object?[] args)
        {
            if (_condition.Condition)
            {
                _decoratee.Log(format, args);
            }
        }
    }
}
