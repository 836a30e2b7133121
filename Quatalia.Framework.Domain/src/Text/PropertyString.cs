/*
 * Parses text of the form "name=value;name=value" into a table from each name to its value. The
 * private primValue setter reparses on every assignment. The constructor must create the table
 * first because Parse clears it. ApplyTo passes each pair to PropertyParser.Assign for the
 * recipient. Equality and hashing look only at the raw string.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

using Quatalia.Framework.Domain.Reflection;

namespace Quatalia.Framework.Domain.Text
{
    [Serializable]
    public class PropertyString
    {
        /// <summary>
        /// Names are word characters or dots. Spaces around "=" and before ";" or the end are
        /// dropped: "a=1; b.c = x" yields a→"1" and b.c→"x".
        /// </summary>
        private const string PROPERTY_STRING_PATTERN = @"(?'name'(\w|\.)*?)\s*?=\s*(?'value'.*?)\s*?(;|$)";
        private const string NAME_GROUP = "name";
        private const string VALUE_GROUP = "value";

        private string i_Value;
        private Hashtable i_Tokens;

        #region Public Properties
        public string Value
        {
            get { return primValue; }
        }

        public long NumberOfTokens
        {
            // Counts distinct names, since a repeated name overwrites its earlier entry.
            get { return primTokens.Count; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// A missing name returns String.Empty rather than null.
        /// </summary>
        public string PropertyNamed(string name)
        {
            string retVal = primTokens[name] as string;

            if (null == retVal)
            {
                retVal = String.Empty;
            }

            return retVal;
        }

        public void ApplyTo(object recipient)
        {
            // Hashtable enumeration order does not follow the order of the text, so assignments
            // arrive in no set order.
            foreach (Object property in primTokens)
            {
                DictionaryEntry entry = (DictionaryEntry)property;

                Apply(entry.Key.ToString(), entry.Value.ToString(), recipient);
            }
        }

        #region Object Overrides
        public override string ToString()
        {
            return (null == Value) ? String.Empty : Value;
        }

        public override bool Equals(object obj)
        {
            PropertyString other = obj as PropertyString;

            // The static String.Equals treats two null Values as equal.
            return (null != other) && String.Equals(Value, other.Value);
        }

        public override int GetHashCode()
        {
            // A null Value hashes to 0, matching Equals' treatment of two nulls.
            return (null == Value) ? 0 : Value.GetHashCode();
        }
        #endregion
        #endregion

        #region Private Properties
        private string primValue
        {
            get 
            { 
                return i_Value; 
            }
            set 
            { 
                i_Value = value;

                // Reparsing here keeps the tokens in step with Value after every assignment.
                Parse(i_Value);
            }
        }

        private Hashtable primTokens
        {
            get
            {
                return i_Tokens;
            }
            set
            {
                i_Tokens = value;
            }
        }
        #endregion

        #region Private Methods
        private void Apply(string property, string value, object recipient)
        {
            PropertyParser parser = new PropertyParser();

            parser.Assign(property, value, recipient);
        }

        private void Parse(string newValue)
        {
            // Old tokens are removed first, so a null value leaves the table empty.
            primTokens.Clear();

            if (null != newValue)
            {
                Regex valueRegex = new Regex(PROPERTY_STRING_PATTERN);

                for (Match match = valueRegex.Match(newValue); match.Success; match = match.NextMatch())
                {
                    string name = match.Groups[NAME_GROUP].Value;
                    string value = match.Groups[VALUE_GROUP].Value;

                    // Indexer assignment lets a later duplicate name replace the earlier value.
                    primTokens[name] = value;
                }
            }
        }
        #endregion

        #region Constructors
        public PropertyString(string value)
        {
            // Must come before the primValue assignment, whose setter calls Parse and clears this
            // table.
            primTokens = new Hashtable();

            primValue = value;
        }
        #endregion
    }
}
