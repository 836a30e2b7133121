/*
 * Reads and writes public properties of an object through a dot-separated path using reflection.
 * ValueOfProperty walks the path one segment at a time. Assign splits off the last segment, walks
 * to its owner with ValueOfProperty and hands the write to primAssign. primAssign stores the value
 * as is when its type fits the property, and otherwise converts it through the property type's
 * public Parse(string) method. Failures surface as CouldNotParsePropertyException when reading and
 * CouldNotAssignPropertyException when writing.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Text.RegularExpressions;
using Quatalia.Framework.Domain.Reflection.Exceptions;

namespace Quatalia.Framework.Domain.Reflection
{
    [Serializable]
    public class PropertyParser
    {
        #region Reflection Constants

        const string PROPERTY_SEPARATOR                = ".";
        /// <summary>
        /// The greedy first group takes everything up to the last dot: "Order.Customer.Name" gives
        /// ObjectToExtract "Order.Customer" and PropertyToAssign "Name".
        /// </summary>
        const string COMPOSITE_PROPERTY_PATTERN        = @"(?'ObjectToExtract'.*)\.(?'PropertyToAssign'.*)";
        const string OBJECT_TO_EXTRACT_GROUP           = "ObjectToExtract";
        const string PROPERTY_TO_ASSIGN_GROUP          = "PropertyToAssign";        
        /// <summary>
        /// Compared against the lowercased text of a new value, so "null", "NULL", or any value
        /// whose ToString reads that way, is assigned as null.
        /// </summary>
        const string NULL_STRING                       = "null";               

        #endregion

        #region Property value extraction

        public object ValueOfProperty(string property, object instance)
        {
            object rPropertyValue = null;
            try
            {
                // A null instance, a null property or an empty path returns null rather than
                // throwing.
                if (instance != null && property != null && property != string.Empty)
                {
                    // Splits only at the first dot: "Customer.Address.City" gives "Customer" and
                    // "Address.City", and the remainder is resolved recursively against the first
                    // value.
                    ArrayList rParts = new ArrayList(property.Split(PROPERTY_SEPARATOR.ToCharArray(), 2));
                    string rFirstProperty = rParts[0].ToString();
                    rPropertyValue = primValueOfProperty(rFirstProperty, instance);
                    // A null intermediate value stops the walk, and the whole path yields null.
                    if (rParts.Count > 1 && rPropertyValue != null)
                    {
                        string restOfProperties = rParts[1].ToString();
                        rPropertyValue = ValueOfProperty(restOfProperties, rPropertyValue);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every level of recursion wraps again, so a failure deep in a path arrives nested
                // once per segment above it.
                throw new CouldNotParsePropertyException(property, ex);
            }
            return rPropertyValue;
        }        

        #endregion

        #region Property Assignment

        public void Assign(string property, object newValue, object instance)
        {
            if (instance != null && property != null)
            {
                object rTargetInstance = instance;
                string rTargetProperty = property;
                Regex rPropertyRegex       = new Regex(COMPOSITE_PROPERTY_PATTERN);
                Match rRegexMatched        = rPropertyRegex.Match(property);
                if (rRegexMatched.Success)
                {
                    rTargetProperty = rRegexMatched.Groups[PROPERTY_TO_ASSIGN_GROUP].Value;
                    string rObjectToExtract = rRegexMatched.Groups[OBJECT_TO_EXTRACT_GROUP].Value;
                    // The owner is read with ValueOfProperty. If it comes back null, primAssign
                    // throws the null-instance CouldNotAssignPropertyException.
                    rTargetInstance = ValueOfProperty(rObjectToExtract, rTargetInstance);
                }

                primAssign(rTargetProperty, newValue, rTargetInstance);
            }
            else
            {
                throw new CouldNotAssignPropertyException(property, "Property Name is NULL or target instance is NULL");
            }
        }

        private void primAssign(string property, object newValue, object instance)
        {
            if (instance != null && property != null)
            {
                PropertyInfo rPropInfo = instance.GetType().GetProperty(property);
                if (rPropInfo != null)
                {
                    if (rPropInfo.CanWrite)
                    {
                        // Null-like values skip the type check and the conversion entirely.
                        if (newValue == null || newValue.ToString().ToLower().Equals(NULL_STRING))
                        {
                            primAssignWithNoConversion(rPropInfo, null, instance);
                        }
                        else
                        {
                            Type rPropertyType  = rPropInfo.PropertyType;
                            Type rNewValueType = newValue.GetType();
                            // A value already assignable to the property type, including a
                            // subclass or an implementing type, is set directly without
                            // conversion.
                            if (rPropertyType.IsAssignableFrom(rNewValueType))
                            {
                                primAssignWithNoConversion(rPropInfo, newValue, instance);
                            }
                            else
                            {
                                primAssignWithConversion(rPropInfo, newValue, instance);
                            }
                        }
                    }
                    else
                    {
                        throw new CouldNotAssignPropertyException(property, "Property is Read Only");
                    }
                }
                else
                {
                    throw new CouldNotAssignPropertyException(property, "Property not found on the instance supplied");
                }
            }
            else
            {
                throw new CouldNotAssignPropertyException(property, "Property Name is NULL or target instance is NULL");
            }
        }

        private void primAssignWithConversion(PropertyInfo pi, object newValue, object instance)
        {
            Type rPropertyType = pi.PropertyType;

            try
            {
                string rParam = newValue.ToString();
                // Only a public Parse taking one string is looked up. For an int property and the
                // value "42", Int32.Parse("42") yields 42.
                MethodInfo rParseMethod = rPropertyType.GetMethod("Parse", new Type[]{typeof(string)});
                if (rParseMethod != null)
                {
                    object rArgumentValue = null;
                    if (rParseMethod.IsStatic)
                    {
                        // Invoke ignores its target argument for a static method, so passing the
                        // Type there has no effect.
                        rArgumentValue = rParseMethod.Invoke(rPropertyType, new object[]{rParam});
                    }
                    else
                    {
                        // An instance Parse is called on the property's current value, which
                        // throws if that value is null; that error is wrapped below.
                        rArgumentValue = rParseMethod.Invoke(pi.GetValue(instance, null), new object[]{rParam});
                    }
                    primAssignWithNoConversion(pi, rArgumentValue, instance);
                }
                else
                {
                    throw new CouldNotAssignPropertyException(pi.Name, "Property assignment required conversion but Parse method was not found");
                }
            }
            catch (CouldNotAssignPropertyException)
            {
                // Rethrown unwrapped so the missing-Parse message reaches the caller as is,
                // instead of being replaced by the generic conversion message.
                throw;
            }
            catch (Exception ex)
            {
                throw new CouldNotAssignPropertyException(
                    pi.Name,
                    "Property value does not match the type of the property. Either no suitable conversion method was found or conversion has failed.",
                    ex
                    );
            }
        }

        private void primAssignWithNoConversion(PropertyInfo pi, object newValue, object instance)
        {
            try
            {
                // Setter failures, such as a type mismatch or an exception inside the setter, are
                // wrapped together with the property name.
                pi.SetValue(instance, newValue, null);
            }
            catch (Exception ex)
            {
                throw new CouldNotAssignPropertyException(
                    pi.Name, 
                    "Property value does not match the type of the property. Either no suitable conversion method was found or conversion has failed.",
                    ex
                    );
            }
        }

        #endregion

        #region Property value extraction
        
        private object primValueOfProperty(string property, object instance)
        {
            Type rType         = instance.GetType();
            BindingFlags rFlag = BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty;
            // Reads a public instance property by name. An unknown name throws, and
            // ValueOfProperty wraps that exception.
            return rType.InvokeMember(property, rFlag, null, instance, null);
        }

        #endregion
    }
}
