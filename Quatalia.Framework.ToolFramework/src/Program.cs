using System;
using Quatalia.Framework.ToolFramework.Domain;

namespace Quatalia.Framework.ToolFramework
{
	/// <summary>
	/// The tool's start: runs the tool that a ToolBox config describes and prints the engine's
	/// messages. Run it where ToolBox.config.xsd and the plug-in assemblies lie (they are looked up
	/// in the current directory). Returns 1 when the tool box cannot be built, the run fails or a
	/// task fails.
	/// </summary>
	public static class Program
	{
		private const string MSG_USAGE = "Usage: mono Quatalia.Framework.ToolFramework.exe <ToolBox config file>";
		private const string MSG_ERROR = "{0} - Error: {1}";
		private const string MSG_TASK_FAILED = "{0} - Task: {1} failed: {2}";

		private static int s_TasksCreated;
		private static bool s_Failed;

		public static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine(MSG_USAGE);
				return 2;
			}

			Console.WriteLine(Engine.MSG_BUILDING_TOOLBOX, DateTime.Now);
			Engine engine = new ToolEngine(args[0]);
			if (s_Failed)
			{
				return 1;
			}
			Console.WriteLine(Engine.MSG_VISITOR_COUNT, DateTime.Now, engine.VisitorNames.Length);

			engine.TaskCreatedListeners += new TaskStatusChange(TaskCreated);
			engine.ThreadExceptionListeners += new TaskExceptionHandler(TaskException);

			Console.WriteLine(Engine.MSG_ENGINE_RUNNING, DateTime.Now);
			try
			{
				engine.Run();
			}
			catch (Exception error)
			{
				TaskException(error);
			}

			int failedCount = 0;
			foreach (ITask task in engine.Tasks)
			{
				if (!task.Succeeded)
				{
					failedCount++;
				}
			}
			int processedCount = engine.Tasks.Count;
			double successRate = processedCount == 0 ? 0 : (double)(processedCount - failedCount) / processedCount;
			Console.WriteLine(Engine.MSG_STATISTICS_SUMMARY, processedCount, failedCount, successRate.ToString("P0"));

			return (s_Failed || failedCount > 0) ? 1 : 0;
		}

		/// <summary>
		/// Prints the task as the engine hands it out, and its failure when the task reports one.
		/// </summary>
		private static void TaskCreated(ITask task)
		{
			s_TasksCreated++;
			Console.WriteLine(Engine.MSG_TASK_PROCESSING, DateTime.Now, s_TasksCreated, task.DisplayString());

			AbstractTask abstractTask = task as AbstractTask;
			if (abstractTask != null)
			{
				abstractTask.TaskEndedListeners += delegate(Exception error)
				{
					if (error != null)
					{
						Console.WriteLine(MSG_TASK_FAILED, DateTime.Now, task.DisplayString(), error.Message);
					}
				};
			}
		}

		private static void TaskException(Exception error)
		{
			s_Failed = true;
			for (Exception e = error; e != null; e = e.InnerException)
			{
				Console.WriteLine(MSG_ERROR, DateTime.Now, e.Message);
			}
		}

		/// <summary>
		/// Engine reports a tool box that fails to build only to its own handler, before a caller
		/// can listen; this prints it.
		/// </summary>
		private class ToolEngine : Engine
		{
			protected override ToolBox CreateToolBox()
			{
				try
				{
					return base.CreateToolBox();
				}
				catch (Exception error)
				{
					TaskException(error);
					throw;
				}
			}

			public ToolEngine(string toolboxConfigFileName) : base(toolboxConfigFileName, null)
			{
			}
		}
	}
}
