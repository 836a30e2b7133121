using System.Collections;
using System.Threading;

namespace Quatalia.Framework.ToolFramework.Domain
{
	/// <summary>
	/// Test data for ToolBoxTests and EngineTests, named by HaikuToolBox.config: one task per line
	/// of the Haiku setting, split at DelimiterChar.
	/// </summary>
	public class HaikuTaskFactory : ITaskFactory
	{
		private Queue i_Lines;

		public ITask NextTask()
		{
			return new HaikuLineTask((string) i_Lines.Dequeue());
		}

		public bool HasMoreTasks()
		{
			return i_Lines.Count > 0;
		}

		public HaikuTaskFactory()
		{
			i_Lines = new Queue(ToolConfiguration.Settings["Haiku"].Split(ToolConfiguration.Settings["DelimiterChar"].ToCharArray()));
		}
	}

	/// <summary>
	/// One line of the haiku.
	/// </summary>
	public class HaikuLineTask : AbstractTask
	{
		private string i_Line;

		public override string DisplayString()
		{
			return i_Line;
		}

		public HaikuLineTask(string line)
		{
			i_Line = line;
		}
	}

	/// <summary>
	/// Counts its visits over all instances.
	/// </summary>
	public class HaikuVisitor : IVisitor
	{
		public static int s_Visits;

		public void Visit(ITask task)
		{
			Interlocked.Increment(ref s_Visits);
		}

		public void Rollback(ITask task)
		{
		}
	}
}
