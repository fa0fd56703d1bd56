using System.Linq;
using Foundation.ErrorTracking.AppCenter.Model;
using Foundation.ErrorTracking.Dto;

namespace Foundation.ErrorTracking.AppCenter
{
    internal static class ExceptionInfoExtensions
    {
        /// <summary>
        /// Every field is copied one to one, recursing into inner exceptions. Frames and
        /// InnerExceptions must not be null, and both default to empty arrays.
        /// </summary>
        public static ExceptionDto ToExceptionDto(this ExceptionInfo exception) => new ExceptionDto
        {
            Type = exception.Type,
            Message = exception.Message,
            StackTrace = exception.StackTrace,
            Frames = exception.Frames
                .Select(frame => new StackFrame
                {
                    ClassName = frame.ClassName,
                    MethodName = frame.MethodName,
                    FileName = frame.FileName,
                    LineNumber = frame.LineNumber
                })
                .ToArray(),
            InnerExceptions = exception.InnerExceptions.Select(ToExceptionDto).ToArray()
        };
    }
}
