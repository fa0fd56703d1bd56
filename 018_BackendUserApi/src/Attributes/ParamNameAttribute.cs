/*
 * Attribute for properties that stores the parameter name given to its constructor and exposes it
 * read-only through ParamName.
 */
using System;

namespace Backend.UserApi.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
	public sealed class ParamNameAttribute : Attribute
    {
        private readonly string paramName;

        public ParamNameAttribute(string paramName)
        {
            this.paramName = paramName;
        }

        public string ParamName
        {
            get { return this.paramName; }
        }
    }
}
