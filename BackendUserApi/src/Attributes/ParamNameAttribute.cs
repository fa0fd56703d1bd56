/*
 * Property attribute holding a parameter name, set once through the constructor and read back
 * through ParamName.
 */
using System;
using JetBrains.Annotations;

namespace Backend.UserApi.Attributes
{
    [PublicAPI]
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ParamNameAttribute : Attribute
    {
        public ParamNameAttribute(string paramName)
        {
            ParamName = paramName;
        }

        public string ParamName { get; }
    }
}
