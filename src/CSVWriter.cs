using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// Writes a comma-separated file: a header row, then rows built field by field and ended with
/// EndRow. Fields holding commas, quotes or line breaks are quoted, quotes doubled. The file is
/// written when the writer is disposed.
/// </summary>
public class CSVWriter : IDisposable
{
	private StreamWriter m_writer;
	private List<string> m_row = new List<string>();

	public CSVWriter(string path, string[] header)
	{
		m_writer = new StreamWriter(path, false, new UTF8Encoding(false));
		foreach (string name in header)
		{
			WriteString(name);
		}
		EndRow();
	}

	public void WriteInt(int value)
	{
		m_row.Add(value.ToString(CultureInfo.InvariantCulture));
	}

	public void WriteString(string value)
	{
		value = value ?? string.Empty;
		if (value.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0)
		{
			value = "\"" + value.Replace("\"", "\"\"") + "\"";
		}
		m_row.Add(value);
	}

	public void EndRow()
	{
		m_writer.Write(string.Join(",", m_row.ToArray()));
		m_writer.Write("\n");
		m_row.Clear();
	}

	public void Dispose()
	{
		m_writer.Dispose();
	}
}
