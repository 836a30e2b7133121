// Stand-in for ComponentOne's report engine (C1.Win.C1Report), which can't be had here. A report is
// a set of fields, loaded from a layout file, and a data source; rendering writes the fields and the
// data source's rows as text to an export filter's stream or file.
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;

namespace C1.Win.C1Report
{
	/// <summary>
	/// A report: its fields and the rows it is bound to.
	/// </summary>
	public class C1Report
	{
		private FieldCollection i_Fields = new FieldCollection();
		private DataSource i_DataSource = new DataSource();

		public FieldCollection Fields
		{
			get { return i_Fields; }
		}

		public DataSource DataSource
		{
			get { return i_DataSource; }
		}

		/// <summary>
		/// Reads a layout file: a root element whose Field children name the report's fields;
		/// a Field with Subreport="true" is a report of its own, with its Field children.
		/// </summary>
		public void Load(string fileName)
		{
			XmlDocument layout = new XmlDocument();
			layout.Load(fileName);
			Fields.Clear();
			Load(layout.DocumentElement);
		}

		private void Load(XmlElement layout)
		{
			foreach (XmlElement element in layout.SelectNodes("Field"))
			{
				Field field = new Field(element.GetAttribute("Name"));
				if (element.GetAttribute("Subreport") == "true")
				{
					field.Subreport = new C1Report();
					field.Subreport.Load(element);
				}
				Fields.Add(field);
			}
		}

		public void RenderToFilter(ExportFilter filter)
		{
			filter.Write(RenderText());
		}

		internal string RenderText()
		{
			StringBuilder text = new StringBuilder();
			Render(text, string.Empty);
			return text.ToString();
		}

		private void Render(StringBuilder text, string indent)
		{
			foreach (Field field in Fields)
			{
				if (!field.Visible) continue;
				if (field.Subreport == null)
				{
					text.AppendFormat("{0}{1}: {2}\n", indent, field.Name, field.Value);
				}
				else
				{
					text.AppendFormat("{0}{1}:\n", indent, field.Name);
					field.Subreport.Render(text, indent + "  ");
				}
			}

			DataTable table = DataSource.Recordset as DataTable;
			if (table == null) return;

			string[] names = new string[table.Columns.Count];
			for (int i = 0; i < names.Length; i++) names[i] = table.Columns[i].ColumnName;
			text.AppendFormat("{0}{1}\n", indent, string.Join("\t", names));

			DataRow[] rows = string.IsNullOrEmpty(DataSource.Filter) ? table.Select() : table.Select(DataSource.Filter);
			foreach (DataRow row in rows)
			{
				string[] values = new string[names.Length];
				for (int i = 0; i < values.Length; i++) values[i] = Convert.ToString(row[i]);
				text.AppendFormat("{0}{1}\n", indent, string.Join("\t", values));
			}
		}
	}

	/// <summary>
	/// The rows a report is bound to, and the filter expression that selects among them.
	/// </summary>
	public class DataSource
	{
		private object i_Recordset;
		private string i_Filter;

		public object Recordset
		{
			get { return i_Recordset; }
			set { i_Recordset = value; }
		}

		public string Filter
		{
			get { return i_Filter; }
			set { i_Filter = value; }
		}
	}

	public class Field
	{
		private string i_Name;
		private object i_Value;
		private bool i_Visible = true;
		private C1Report i_Subreport;

		public Field(string name)
		{
			i_Name = name;
		}

		public string Name
		{
			get { return i_Name; }
		}

		public object Value
		{
			get { return i_Value; }
			set { i_Value = value; }
		}

		public bool Visible
		{
			get { return i_Visible; }
			set { i_Visible = value; }
		}

		public C1Report Subreport
		{
			get { return i_Subreport; }
			set { i_Subreport = value; }
		}
	}

	public class FieldCollection : CollectionBase
	{
		public Field this[int index]
		{
			get { return (Field) List[index]; }
		}

		public Field this[string name]
		{
			get
			{
				foreach (Field field in List)
				{
					if (field.Name == name) return field;
				}
				throw new ArgumentException("No field named " + name);
			}
		}

		public void Add(Field field)
		{
			List.Add(field);
		}

		public bool Contains(string name)
		{
			foreach (Field field in List)
			{
				if (field.Name == name) return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Where a rendered report goes: a stream, or a file.
	/// </summary>
	public abstract class ExportFilter
	{
		private Stream i_Stream;
		private string i_FileName;

		protected ExportFilter(Stream stream)
		{
			i_Stream = stream;
		}

		protected ExportFilter(string fileName)
		{
			i_FileName = fileName;
		}

		/// <summary>
		/// The first line names the format the filter stands for.
		/// </summary>
		protected abstract string Format { get; }

		internal void Write(string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(Format + "\n" + text);
			if (i_Stream != null)
			{
				i_Stream.Write(bytes, 0, bytes.Length);
			}
			else
			{
				File.WriteAllBytes(i_FileName, bytes);
			}
		}
	}

	public class PdfFilter : ExportFilter
	{
		private bool i_Outline = true;

		public PdfFilter(Stream stream) : base(stream)
		{
		}

		public bool Outline
		{
			get { return i_Outline; }
			set { i_Outline = value; }
		}

		protected override string Format
		{
			get { return "PDF"; }
		}
	}

	public class RtfLabelFilter : ExportFilter
	{
		public RtfLabelFilter(Stream stream) : base(stream)
		{
		}

		protected override string Format
		{
			get { return "RTF"; }
		}
	}

	public class XlsFilter : ExportFilter
	{
		private bool i_Shading;

		public XlsFilter(string fileName) : base(fileName)
		{
		}

		public bool Shading
		{
			get { return i_Shading; }
			set { i_Shading = value; }
		}

		protected override string Format
		{
			get { return "XLS"; }
		}
	}
}
