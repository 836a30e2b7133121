/*
 * Pairs a combinable set of permitted actions with an arbitrary context object, and treats two
 * privileges as equal when both the action flags and the context match.
 */
using System;

namespace Quatalia.Framework.Domain.Security
{
	[Serializable]
	public class Privilege
	{
		/// <summary>
		/// Values are bit flags, so View | Edit gives 0x5; Denied is the empty set.
		/// </summary>
		[Flags]
		public enum Actions
		{
			Denied = 0x0,
			View = 0x1,
			Add = 0x2,
			Edit = 0x4,
			Remove = 0x8
		}

		private Privilege.Actions i_Action;
		private object i_Context;

		public override bool Equals(object rvalue)
		{
			Privilege lvalue = rvalue as Privilege;
			if (lvalue == null)
			{
				return false;
			}
			return Equals(lvalue.Action, lvalue.Context);
		}

		public override int GetHashCode()
		{
			return Action.GetHashCode() ^ Context.GetHashCode();
		}

		/// <summary>
		/// Flag sets must match exactly, so View | Edit does not equal View; context is compared
		/// with its own Equals.
		/// </summary>
		public bool Equals(Privilege.Actions action, object context)
		{
			return this.Action == action && this.Context.Equals(context);
		}

		public Privilege.Actions Action
		{
			get
			{
				return i_Action;
			}
			set
			{
				i_Action = value;
			}
		}

		public object Context
		{
			get
			{
				return i_Context;
			}
			set
			{
				i_Context = value;
			}
		}

		public Privilege(Privilege.Actions action, object context)
		{
			this.Action = action;
			this.Context = context;
		}
	}
}
