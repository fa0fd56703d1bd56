using System.Linq;
using Foundation.ErrorTracking.Dto;

namespace Foundation.ErrorTracking.Sentry
{
    internal static class ExceptionInfoExtensions
    {
        /// <summary>
        /// Sentry lists frames oldest first, so the innermost-first frames are reversed.
        /// </summary>
        public static Model.Exception ToException(this ExceptionInfo exception) => new Model.Exception
        {
            Type = exception.Type,
            Message = exception.Message,
            StackTrace = new Model.StackTrace
            {
                StackFrames = exception.Frames
                    .Reverse()
                    .Select(frame => new Model.StackFrame
                    {
                        Method = frame.ClassName == null ? frame.MethodName : frame.ClassName + "." + frame.MethodName,
                        File = frame.FileName,
                        Line = frame.LineNumber
                    })
                    .ToArray()
            }
        };
    }
}
