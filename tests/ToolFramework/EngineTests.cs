using System;
using NUnit.Framework;

namespace Quatalia.Framework.ToolFramework.Domain
{
	[TestFixture]
	public class EngineTests
	{
		/// <summary>
		/// HaikuToolBox.config: three lines, each run through the four visitors on the worker pool.
		/// </summary>
		[Test]
		public void TestRunVisitsEveryTaskWithEveryVisitor()
		{
			HaikuVisitor.s_Visits = 0;
			Engine engine = new Engine(ToolBoxTests.CONFIG_FILENAME, null);
			engine.Run();

			Assert.AreEqual(3, engine.Tasks.Count);
			foreach (ITask task in engine.Tasks)
			{
				Assert.IsTrue(task.Succeeded, task.DisplayString());
			}
			Assert.AreEqual(12, HaikuVisitor.s_Visits);
		}

		/// <summary>
		/// Without a handler of its own, a config that breaks ToolBox.config.xsd stops the build.
		/// </summary>
		[Test, ExpectedException(typeof(Exception))]
		public void TestSchemaErrorThrows()
		{
			new ToolBox("Err_Schema.config", null);
		}
	}
}
