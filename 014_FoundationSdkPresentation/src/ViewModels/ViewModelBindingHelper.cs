/*
 * Finds the object that owns the property at the end of a lambda such as () => Model.Name by
 * walking the expression tree and evaluating it with reflection. It then binds the given action to
 * that object's change notification for the property. GetDataContext recurses inward through
 * member accesses. Its depth counter tells an outer level to return the owner unchanged, while
 * inner levels read member values.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Foundation.Annotations;
using Foundation.Common;

namespace Foundation.Sdk.Presentation.ViewModels
{
  internal static class ViewModelBindingHelper
  {
    public static IDisposable Bind<TSource>(Expression<Func<TSource>> sourcePropertySelector, Action action)
    {
      Check.NotNull(action, nameof(action));
      Check.NotNull(sourcePropertySelector, nameof(sourcePropertySelector));

      var sourcePropExpr = (MemberExpression)sourcePropertySelector.Body;
      var sourcePropertyName = sourcePropExpr.Member.Name;

      var sourceNotifyPropertyChanged =
        GetDataContext(sourcePropExpr.Expression, sourcePropExpr, 0) as INotifyPropertyChanged;
      // A null context, for example from a static property or an unhandled expression kind, ends
      // up here as well.
      if (sourceNotifyPropertyChanged == null)
      {
        throw new ArgumentException("Property source has to implement INotifyPropertyChanged", nameof(sourcePropertySelector));
      }

      return ((INotifyPropertyChanged)sourceNotifyPropertyChanged).Bind(sourcePropertyName,
        action);
    }

    /// <summary>
    /// Trace for () =&gt; Model.Name from a view model. The call at depth 0 sees Model and recurses
    /// to the constant this at depth 1. That constant level returns this.Model. Depth 0 then
    /// returns that object as the owner of Name.
    /// </summary>
    private static object GetDataContext(Expression e, Expression prevExpression, int o)
    {
      // Conversions such as boxing casts are unwrapped so the inner expression is examined.
      if (e is UnaryExpression unary)
      {
        e = unary.Operand;
      }

      if (e is MemberExpression memberExpr)
      {
        var context = GetDataContext(memberExpr.Expression, e, o + 1);

        if (o > 0)
        {
          if (prevExpression is MemberExpression prevMemberExpression)
          {
            if (context != null)
            {
              return GetMemberValue(prevMemberExpression.Member, context);
            }
          }
        }

        return context;
      }

      if (e is MethodCallExpression methodExpr)
      {
        var context = GetDataContext(methodExpr.Object, e,
          o);
        var parameters = methodExpr.Arguments.Select(a => GetDataContext(a, methodExpr, o)).ToArray();

        // The method's target and its arguments are resolved by the same walk, and the call is
        // made by reflection.
        return methodExpr.Method.Invoke(context, parameters);
      }

      if (e is ConstantExpression constExpr)
      {
        if (prevExpression is MemberExpression memberExpression)
        {
          // () => Name on this: the constant itself is the owner.
          if (o == 0)
          {
            return constExpr.Value;
          }

          return GetMemberValue(memberExpression.Member, constExpr.Value);
        }
      }

      return null;
    }

    private static object GetMemberValue(MemberInfo memberInfo, object e)
    {
      if (memberInfo is FieldInfo field)
      {
        return field.GetValue(e);
      }

      return (memberInfo as PropertyInfo)?.GetValue(e, null);
    }
  }
}
