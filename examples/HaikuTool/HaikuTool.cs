using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using Quatalia.Framework.ToolFramework.Domain;

namespace HaikuTool
{
	/// <summary>
	/// One task per line of the file the HaikuFile setting names.
	/// </summary>
	public class HaikuFileTaskFactory : ITaskFactory
	{
		private string[] i_Lines;
		private int i_Next;

		public HaikuFileTaskFactory()
		{
			i_Lines = File.ReadAllLines(ToolConfiguration.Settings["HaikuFile"]);
		}

		public bool HasMoreTasks()
		{
			return i_Next < i_Lines.Length;
		}

		public ITask NextTask()
		{
			i_Next++;
			return new HaikuLine(i_Next, i_Lines[i_Next - 1]);
		}
	}

	/// <summary>
	/// A line of a haiku; its number says which of 5-7-5 it must meet.
	/// </summary>
	public class HaikuLine : AbstractTask
	{
		public readonly int Number;
		public readonly string Text;
		public int Syllables;

		public HaikuLine(int number, string text)
		{
			Number = number;
			Text = text;
			Statistics = new LineStatistics();
		}

		public override string DisplayString()
		{
			return string.Format("line {0} \"{1}\"", Number, Text);
		}
	}

	/// <summary>
	/// Holds the messages of a line's failed visits.
	/// </summary>
	public class LineStatistics : ITaskStatistics
	{
		private string i_ErrorMessage = string.Empty;

		public string ErrorMessage
		{
			get { return i_ErrorMessage; }
			set { i_ErrorMessage = value; }
		}

		public void TaskCompleted(Exception e) {}
		public void TaskStarted() {}
		public void VisitCompleted(Exception e) {}
		public void VisitStarted() {}

		public string DisplayString()
		{
			return ErrorMessage;
		}
	}

	/// <summary>
	/// Counts the syllables of a line: one per group of vowels, less a silent final e.
	/// </summary>
	public class SyllableCounter : IVisitor
	{
		public void Visit(ITask task)
		{
			HaikuLine line = (HaikuLine) task;
			line.Syllables = 0;
			foreach (Match word in Regex.Matches(line.Text.ToLower(), "[a-z]+"))
			{
				int count = Regex.Matches(word.Value, "[aeiouy]+").Count;
				if (count > 1 && word.Value.EndsWith("e") && !word.Value.EndsWith("le"))
				{
					count--;
				}
				line.Syllables += count;
			}
		}

		public void Rollback(ITask task) {}
	}

	/// <summary>
	/// Fails a line whose syllables break the 5-7-5 meter.
	/// </summary>
	public class MeterChecker : IVisitor
	{
		private static readonly int[] Meter = { 5, 7, 5 };

		public void Visit(ITask task)
		{
			HaikuLine line = (HaikuLine) task;
			int wanted = Meter[(line.Number - 1) % 3];
			if (line.Syllables != wanted)
			{
				throw new InvalidDataException(string.Format("{0} syllables, the meter wants {1}", line.Syllables, wanted));
			}
		}

		public void Rollback(ITask task) {}
	}

	/// <summary>
	/// Names the file before the run and prints each line with its syllables after it.
	/// </summary>
	public class MeterReport : ISupplemental
	{
		public void PreProcess()
		{
			Console.WriteLine("Checking {0}", ToolConfiguration.Settings["HaikuFile"]);
		}

		public void PostProcess(ICollection taskList)
		{
			ArrayList lines = new ArrayList(taskList);
			lines.Sort(new LineOrder());
			foreach (HaikuLine line in lines)
			{
				Console.WriteLine("{0,2} syllables  {1}", line.Syllables, line.Text);
			}
		}

		private class LineOrder : IComparer
		{
			public int Compare(object x, object y)
			{
				return ((HaikuLine) x).Number.CompareTo(((HaikuLine) y).Number);
			}
		}
	}
}
