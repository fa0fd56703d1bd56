/*
 * Lets a class declare an integer order through an attribute, and reads that order back from any
 * object.
 */
using System;
using System.Reflection;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class OrderAttribute
        : Attribute
    {
        private readonly int order;

        public OrderAttribute(int order)
        {
            this.order = order;
        }

        public int Order
        {
            get
            {
                return order;
            }
        }

        public static int GetOrder(object instance)
        {
            Check.NotNull(instance, nameof(instance));
            // The attribute is read from the object's runtime type, with 0 when it is absent: a
            // class marked [Order(5)] gives 5, and an unmarked one gives 0.
            return (instance.GetType().GetCustomAttribute(typeof(OrderAttribute)) as OrderAttribute)?.Order ?? 0;
        }
    }
}
