/*
 * Converts values to a configured TypeCode with invariant-culture conversion, or returns them
 * unchanged when none is set, and lists the typed codec interfaces a subclass implements.
 */
using Foundation.Common.Reflection;
using System;
using System.Linq;
using System.Globalization;

namespace Foundation.Common.Data.Coding
{
  public class Codec : ICodec<object, object>
  {
    protected internal virtual (Type inType, Type outType)[] GetSupportedCodecPairs()
    {
      // Reads the runtime type's closed ICodec<,> interfaces as (input, output) pairs, dropping
      // any pair whose input equals TypeCache.Object.
      return GetType()
        .GetInterfaces()
        .Where(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(ICodec<,>))
        .Select(x => x.GetGenericArguments())
        .Select(x => (x[0], x[1]))
        .Where(x => x.Item1 != TypeCache.Object)
        .ToArray();
    }
    public TypeCode TargetType { get; set; }
    public TypeCode ConvertTo { get; set; }
    public Codec(TypeCode targetType, TypeCode convertTo)
    {

      TargetType = targetType;
      ConvertTo = convertTo;
    }
    protected Codec()
    {
    }
    protected Codec(TypeCode targetType)
    {
      TargetType = targetType;
    }

    public virtual object Encode(object value)
    {

      // TypeCode.Empty is the default, so instances built without convertTo pass values through.
      if (ConvertTo != TypeCode.Empty)
      {
        return Convert.ChangeType(value, ConvertTo, CultureInfo.InvariantCulture);
      }
      else
      {
        return value;
      }
    }
  }
}
