/*
 * Contract for a runnable task: outcome flag, database transaction, statistics, a Start taking
 * visitors, and commit.
 */
using System.Collections;
using System.Data;

namespace Quatalia.Framework.ToolFramework.Domain
{
	public interface ITask
	{
		bool Succeeded {get; set;}
		IDbTransaction Transaction {get; set;}
		ITaskStatistics Statistics {get;}

		void Start(ICollection visitorList);
		void CommitTransaction();
		string DisplayString();
	}
}
