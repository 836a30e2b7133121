using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Quatalia.Framework.Domain
{
	/// <summary>
	/// Base of the domain objects: shallow and deep copies, display strings and the Changed
	/// event. Subclasses must be serializable for DeepCopy.
	/// </summary>
	[Serializable]
	public class Model : ICloneable
	{
		#region Member Variables
		/// <summary>
		/// Listeners are not serialized, so a deep copy starts with none.
		/// </summary>
		[NonSerialized]
		private Changed i_ChangedEvent;
		#endregion

		#region Events
		/// <summary>
		/// Raised through OnChanged when a property of the model changes.
		/// </summary>
		public event Changed ChangedListeners
		{
			add { i_ChangedEvent += value; }
			remove { i_ChangedEvent -= value; }
		}
		#endregion

		#region Properties
		/// <summary>
		/// The string shown for the model; by default its PrintString.
		/// </summary>
		public virtual string DisplayString
		{
			get { return PrintString; }
		}

		/// <summary>
		/// The string printed for the model; by default its ToString, the type's full name.
		/// </summary>
		public virtual string PrintString
		{
			get { return ToString(); }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns a shallow copy: nested objects are shared with the original.
		/// </summary>
		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// Returns a deep copy made by serializing the object graph and reading it back.
		/// </summary>
		public virtual object DeepCopy()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(stream, this);
				stream.Position = 0;
				return formatter.Deserialize(stream);
			}
		}

		/// <summary>
		/// Tells the listeners that the property named by aspect went from oldValue to newValue.
		/// </summary>
		protected virtual void OnChanged(string aspect, object oldValue, object newValue)
		{
			Changed listeners = i_ChangedEvent;
			if (listeners != null)
			{
				listeners(aspect, oldValue, newValue);
			}
		}
		#endregion
	}
}
