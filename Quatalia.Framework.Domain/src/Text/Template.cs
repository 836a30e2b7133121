namespace Quatalia.Framework.Domain.Text {
    using System;
    using System.Collections;
    using System.Text;
    using System.Text.RegularExpressions;
    using Quatalia.Framework.Persistence;

    /// <summary>
    /// Provides a model that supports template substitution using context.
    /// Tags follow the convention &lt;%#[Tag Name]#%&gt;. 
    /// </summary>
    [Serializable]
    public class Template : PersistentModel {
        /// <summary>
        /// The lazy quantifier keeps each match to a single tag; a greedy one would swallow
        /// everything from the first opening marker to the last closing marker.
        /// </summary>
        private const string REGEX_TAG_SIGNATURE = "<%#.*?#%>";

        private string i_Description;
        private string i_Text;

        private ArrayList i_Tags;
        private ArrayList i_TagLocations;

		/// <summary>
		/// Performs template substitution using supplied context
		/// </summary>
		/// <param name="context">A collection of "Key" = "Value" pairs under which to evaluate replacements</param>
		public string Substitute(Hashtable context) {
			StringBuilder sb = new StringBuilder();
			int lastPosit = 0;
            int i = 0;
			// Tags and their locations are parallel lists filled in the same order by ParseTags,
			// so index i pairs each tag with its position in the text.
			foreach (TemplateTag tag in primTags) {
				string replacementValue = tag.ReplacementValueUsing(context, String.Empty);
				TagLocation tagLocation = (TagLocation)primTagLocations[i];
                // Tags arrive in text order and never overlap, so the gap since the end of the
                // previous tag is never negative.
                int currentLength = tagLocation.StartPosition - lastPosit;
				sb.Append(this.Text.Substring(lastPosit, currentLength));
				sb.Append(replacementValue);
				// Skip past the whole tag. For example, a tag at 5 with length 10 resumes copying
				// at 15.
				lastPosit = (tagLocation.StartPosition + tagLocation.Length);
                i++;
			}
			// This copies the text after the last tag, or the whole text when no tags were found.
			sb.Append(this.Text.Substring(lastPosit));
			return sb.ToString();
		}

        /// <summary>
        /// The optional description of the template
        /// </summary>
        public string Description {
            get {return i_Description;}
            set {i_Description = value;}
        }

        /// <summary>
        /// The complete text of the template.
        /// </summary>
        public string Text {
            get {return i_Text;}
            set {
                i_Text = value;
                // Setting the text always rebuilds the tag lists, so they stay in step with the
                // current text.
                this.ParseTags();
            }
        }

        /// <summary>
        /// A collection of parsed template tags. Tags follow the convention
        /// &lt;%#[Tag Name]#%&gt;. 
        /// </summary>
        public ICollection Tags {
            // A clone is returned so callers cannot change the list that Substitute walks.
            get {return primTags.Clone() as ICollection;}
        }

        /// <summary>
        /// A collection of individual parsed tag locations
        /// </summary>
        public ICollection TagLocations {
            get {return primTagLocations.Clone() as ICollection;}
        }

		/// <summary>
		/// Determines whether any tags in the template has a parsing error. Tags follow the convention
		/// &lt;%#[Tag Name]#%&gt;. 
		/// </summary>
		public bool HasParsingErrors {
			get {
				bool hasErrors = false;
				foreach (TemplateTag tag in primTags) {
					if (tag.HasParsingError) {
						hasErrors = true;
						break;
					}
				}
				return hasErrors;
			}
		}

		/// <summary>
		/// A collection of all tag parse errors
		/// </summary>
		public ICollection ParsingErrors {
			get {
				ArrayList errors = new ArrayList();
				foreach (TemplateTag tag in primTags) {
					if (tag.HasParsingError) {
						errors.Add(tag.ParsingError);
					}
				}
				return errors;
			}
		}

		/// <summary>
        /// Parses the collection of tags and tag lart locations from the current template text
        /// </summary>
		private void ParseTags() {
			// The lists are cleared rather than replaced, so each parse starts empty while the
			// same list objects are kept.
			primTags.Clear();
			primTagLocations.Clear();
			MatchCollection matches = Regex.Matches(this.Text, REGEX_TAG_SIGNATURE);
			
			foreach (Match match in matches) {
				TagLocation loc = new TagLocation(match.Index, match.Length);
				TemplateTag tag = new TemplateTag(match.Value);
				primTagLocations.Add(loc);
				primTags.Add(tag);
			}
		}

        private ArrayList primTags {
            get {return i_Tags;}
            set {i_Tags = value;}
        }

        private ArrayList primTagLocations {
            get {return i_TagLocations;}
            set {i_TagLocations = value;}
        }

        /// <summary>
        /// Instantiates a new Template with no parameters.
        /// </summary>
        public Template() : this(string.Empty, string.Empty) {}

        /// <summary>
        /// Instantiates a new Template with a description and template text.
        /// </summary>
        /// <param name="description">The optional description of the template</param>
        /// <param name="text">The complete template text</param>
        public Template(string description, string text) : this(NEW_OID, NEW_VERSION, description, text) {}

        /// <summary>
        /// Instantiates an existing Template.
        /// </summary>
        /// <param name="oid">The primary identifier of the exisitng <see cref="PersistentModel"/></param>
        /// <param name="timestamp">The timestamp of the exisitiing <see cref="PersistentModel"/></param>
        /// <param name="description">The optional description of the template</param>
        /// <param name="text">The complete template text</param>
		public Template(long oid, byte[] timestamp, string description, string text) : base(oid, timestamp) {
			// The lists must exist before Text is set, because the Text setter calls ParseTags,
			// which clears and fills them.
			primTags = new ArrayList();
			primTagLocations = new ArrayList();
			this.Description = description;
			this.Text = text;
		}
    }
}
