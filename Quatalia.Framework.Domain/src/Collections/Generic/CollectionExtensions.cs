/*
 * Extension methods that run an action on each element of a sequence, then return the same
 * sequence so calls can be chained. The non-generic overload casts each element with as, so
 * elements of another type reach the action as null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Quatalia.Framework.Domain.Collections.Generic
{
    public static class CollectionExtensions
    {
        public static IEnumerable<ElementType> Do<ElementType>( this IEnumerable<ElementType> collection, Action<ElementType> block )
        {
            foreach (ElementType element in collection)
            block(element);
            return collection;
        }

        public static IEnumerable Do<ElementType>( this IEnumerable collection, Action<ElementType> block)
            where ElementType : class
        {
            foreach (object element in collection)
            block(element as ElementType);
            return collection;
        }
    }
}
