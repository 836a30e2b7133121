/*
 * Turns a template tag token into display text. The constructor checks and splits the token into a
 * name, an optional property path and an optional format. ReplacementValueUsing then looks the
 * name up in a Hashtable context, reads the property path on that value through PropertyParser
 * when one is set, and applies the format. It does not throw lookup or formatting failures; it
 * stores them in ParsingError.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

using Quatalia.Framework.Domain.Text.Exceptions;
using Quatalia.Framework.Domain.Reflection;

namespace Quatalia.Framework.Domain.Text
{
	[Serializable]
	public class TemplateTag
	{
#region Constants

		private const string ERR_INVALID_TOKEN = "Invalid Template Tag Token";
		
		private const string CONTEXT_TOKEN = "Token";

#endregion

#region Constructors

		/// <summary>
		/// Validate runs before parsing. An invalid token throws InvalidTemplateTagException,
		/// carrying the token as its Token context item. For "&lt;%#Order:Total{C2}#%&gt;" the
		/// parts become Name "Order", ValueProperty "Total" and Format "C2"; parts that are absent
		/// stay empty.
		/// </summary>
		public TemplateTag( string compositeTagToken ) : this( string.Empty, string.Empty, string.Empty )
		{
			Validate( compositeTagToken );

			Name = ParseToken( REGEX_NAME, compositeTagToken );
			
			ValueProperty = ParseToken( REGEX_PROPERTY, compositeTagToken );
			
			Format = ParseToken( REGEX_FORMAT, compositeTagToken );
		}

		public TemplateTag( string name, string format )
			: this( name, string.Empty, format )
		{
		}

		public TemplateTag( string name, string valueProperty, string format )
		{
			Name = name;
			ValueProperty = valueProperty;
			Format = format;
		}

#endregion

#region Interface

		/// <summary>
		/// Each call first clears the stored error. A missing key, or any exception from lookup or
		/// formatting, returns defaultValue and records the exception. A property that resolves to
		/// null also returns defaultValue, but records no error.
		/// </summary>
		public string ReplacementValueUsing( Hashtable context, string defaultValue )
		{
			string returnValue = defaultValue;

			try
			{
				primParsingError = null;

				object value = context[ this.Name ];
				
				if ( value != null )
				{
					if ( IsComposite )
					{	
						PropertyParser parser = new PropertyParser();
						
						object compositeValue = parser.ValueOfProperty( ValueProperty, value );

						if ( compositeValue != null )
						{	
							returnValue = FormatResult( compositeValue );	
						}
					}
					else
					{
						returnValue = FormatResult( value );
					}
				}
				else
				{
					throw new ContextIsMissingException( this.Name );
				}
			}
			catch( Exception e )
			{
				primParsingError = e;
			}

			return returnValue;
		}

		public string Name
		{
			get { return i_Name; }
			// Null is stored as empty so that IsComposite and FormatResult can call Equals without
			// a null check.
			set
			{
				i_Name = value;

				if ( value == null )
					i_Name = string.Empty;
			}
		}

		public string ValueProperty
		{
			get { return i_ValueProperty; }
			set
			{
				i_ValueProperty = value;

				if ( value == null )
					i_ValueProperty = string.Empty;
			}
		}

		public string Format
		{
			get { return i_Format; }
			set
			{
				i_Format = value;

				if ( value == null )
					i_Format = string.Empty;
			}
		}

		public bool IsComposite
		{
			get
			{
				return ValueProperty != null && !ValueProperty.Equals( string.Empty );
			}
		}

		public Exception ParsingError
		{
			get { return primParsingError; }
		}

		public bool HasParsingError
		{
			get { return ParsingError != null; }
		}
#endregion

#region Implementation
		/// <summary>
		/// A format of "C2" builds the pattern "{0:C2}"; an empty format falls back to ToString.
		/// </summary>
		private string FormatResult( object result )
		{
			string formattedResult = result.ToString();

			if ( !Format.Equals( string.Empty ) )
			{
				formattedResult = string.Format( "{0:" + Format +"}", result );
			}

			return formattedResult;
		}

		private string ParseToken( string regularExpression, string compositeTagToken )
		{
			string value = string.Empty;

			Match match = Regex.Match( compositeTagToken, regularExpression );

			if ( match != null && match.Captures.Count > 0 )
			{
				value = match.Captures[ 0 ].Value;

				// Removes the first and last matched characters, the delimiters around the part.
				value = value.Substring( 1, value.Length - 2 );
			}

			return value;
		}

		private void Validate( string compositeTagToken )
		{
			Match match = Regex.Match( compositeTagToken, REGEX_VALID_TOKEN );

			if ( match == null || match.Captures.Count == 0 )
			{
				InvalidTemplateTagException exception = new InvalidTemplateTagException( ERR_INVALID_TOKEN );
				exception.AddContextItem( CONTEXT_TOKEN, compositeTagToken );

				throw exception;
			}
		}

		private Exception primParsingError
		{
			get { return i_ParsingError; }
			set { i_ParsingError = value; }
		}

#endregion

#region Regular Expressions

		private const string REGEX_VALID_TOKEN = @"<%#.*#%>";
		private const string REGEX_NAME = @"#.*?[:{}#]";
		/// <summary>
		/// The lookbehind skips a colon inside braces, so in "&lt;%#When{HH:mm}#%&gt;" the "HH:mm"
		/// is read as format, not property.
		/// </summary>
		private const string REGEX_PROPERTY = @"(?<!\{[^}]*)\:.*?[{}#]";
		private const string REGEX_FORMAT = @"\{.*?}";

#endregion

#region Fields

		private string i_Format;

		private string i_Name;
		
		private string i_ValueProperty;
		
		private Exception i_ParsingError;

#endregion
	}
}
