namespace Quatalia.Framework.Logging
{
	#region Namespace Imports

	using System;
	using System.Collections;
	using System.Data.SqlClient;
	using Quatalia.Framework.Persistence;

	#endregion

	/// <summary>
	/// Contains the criteria required to search for an exception by its ID.
	/// </summary>
	[Serializable]
	public class ExceptionIDSearchCriteria : ExceptionSearchCriteria
	{
		#region Constants

		/// <summary>
		/// Constant for the search command name.
		/// </summary>
		const string COMMAND_NAME = "ExceptionsMatchingIDCriteria";

		/// <summary>
		/// Constant for the member name for the exception ID.
		/// </summary> 
		private const string PARAM_EXCEPTION_ID = "@ExceptionID";

		#endregion

		#region Instance Data Members

		/// <summary>
		/// Instance data member that holds the exception ID.
		/// </summary>
		long i_ExceptionID;

		#endregion


		#region Parameter Builder Methods

		/// <summary>
		/// Builds an array list of command parameters, which encapsulate the entire search criteria.
		/// </summary>
		/// <returns>ArrayList of CommandParameter objects</returns>
		public override ArrayList CommandParameters()
		{
			// The base class parameters come first, then the exception ID is appended, so the list
			// order is base parameters followed by @ExceptionID.
			ArrayList retArrayList = base.CommandParameters();
			// The long is passed as a parameter value, not formatted into command text.
			retArrayList.Add(new SqlParameter(PARAM_EXCEPTION_ID, this.ExceptionID));
			return retArrayList;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Accesses the value specifying the exception ID.
		/// </summary>
		public long ExceptionID
		{
			// Zero is allowed and is sent to the search as given.
			get
			{
				return i_ExceptionID;
			}
			set
			{
				// Can be changed after construction; CommandParameters reads the current value
				// each time it is called.
				i_ExceptionID = value;
			}
		}
		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public ExceptionIDSearchCriteria(long exceptionID)
		{
			// The command name is fixed here; the base class supplies any remaining parameters.
			ExceptionID = exceptionID;
			CommandName = COMMAND_NAME;
		}
		#endregion
	}
}
