/*
 * Builds an AppError snapshot from an ExceptionInfo. It records the time, the application and
 * framework versions, the origin with its hash, and the thrown object's type, message and text.
 * Exception objects also add their source, their HResult and details of a distinct base exception.
 * The ExceptionInfo's Details, tagged with a flag, become the notes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Diagnostics;
using Foundation.Common.Extensions;

namespace App.Common.Sdk.Diagnostics
{
    internal static class ExceptionInfoExtensions
    {
        public static AppError CreateAppError(this ExceptionInfo exceptionInfo)
        {
            Check.NotNull(exceptionInfo, nameof(exceptionInfo));

            var appError = new AppError();
            appError.Time = DateTimeOffset.UtcNow;

            // GetEntryAssembly can return null, for example when called from unmanaged code, so
            // the executing assembly is used instead.
            var entryAssembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();

            var appVersion = entryAssembly.GetProductVersionShort();
            // When the product version is undefined, the assembly's own version number, shortened,
            // is used.
            if (appVersion == AssemblyExtensions.UndefinedVersion)
                appVersion = entryAssembly.GetName().Version!.ToShort();
            appError.AppVersion = appVersion;

            var baseException = exceptionInfo.BaseException;

            appError.FrameworkVersion = ExceptionInfo.FrameworkVersion;

            appError.Path = exceptionInfo.Path;
            appError.Origin = exceptionInfo.Origin;
            appError.OriginHash = exceptionInfo.Origin?.GetHashCode() ?? 0;

            appError.ExceptionTypeName = exceptionInfo.ExceptionObject.GetType().FullName;
            appError.Message = exceptionInfo.Message;

            var asString = exceptionInfo.ExceptionObject.ToString();

            appError.StringValue = asString;
            appError.StringHashValue = asString!.GetHashCode();

            // ExceptionObject may be any object. When it is not an Exception, Source, Code and the
            // base fields keep their defaults.
            if (exceptionInfo.ExceptionObject is Exception ex)
            {
                appError.Source = ex.Source;
                appError.Code = ex.GetHResult();

                // Base fields are filled only for a non-null base exception that differs from the
                // thrown one, so a lone exception leaves them null or zero.
                if (!ReferenceEquals(baseException, ex) && baseException != null)
                {
                    appError.BaseExceptionType = baseException.GetType().FullName;
                    appError.BaseMessage = baseException.Message;
                    appError.BaseCode = baseException.GetHResult();
                    appError.BaseToString = baseException.StackTrace;
                    appError.BaseToStringHash = baseException.StackTrace?.GetHashCode() ?? 0;
                }
            }

            appError.Details = BuildNotes(exceptionInfo);

            return appError;
        }

        private static Dictionary<string, object> BuildNotes(ExceptionInfo e)
        {
            var result = e.Details;
            // The flag is true only when Details held no entries before this write; for example,
            // two existing entries give false.
            result[AppLogColumns.WhereIsNull] = result.Count == 0;
            return result;
        }
    }
}
