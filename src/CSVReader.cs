using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// Reads a comma-separated file (as CSVWriter writes it) row by row and field by field. A field
/// past the end of its row reads as empty, and ReadInt gives 0 for text that is not a number, so a
/// header row read as data has the id 0.
/// </summary>
public class CSVReader : IDisposable
{
	private List<List<string>> m_rows = new List<List<string>>();
	private int m_rowIndex = -1;
	private int m_fieldIndex;

	/// <summary>
	/// hasHeader drops the first row.
	/// </summary>
	public CSVReader(string path, bool hasHeader)
	{
		Parse(File.ReadAllText(path, Encoding.UTF8));
		if (hasHeader && m_rows.Count > 0)
		{
			m_rows.RemoveAt(0);
		}
	}

	/// <summary>
	/// Moves to the next row; false when there is none.
	/// </summary>
	public bool NextRow()
	{
		++m_rowIndex;
		m_fieldIndex = 0;
		return m_rowIndex < m_rows.Count;
	}

	public string ReadString()
	{
		List<string> row = m_rows[m_rowIndex];
		string value = m_fieldIndex < row.Count ? row[m_fieldIndex] : string.Empty;
		++m_fieldIndex;
		return value;
	}

	public int ReadInt()
	{
		int value;
		int.TryParse(ReadString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		return value;
	}

	public void Dispose()
	{
		m_rows.Clear();
	}

	private void Parse(string text)
	{
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool isQuoted = false;
		bool rowHasContent = false;

		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (isQuoted)
			{
				if (c == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"')
					{
						field.Append('"');
						++i;
					}
					else
					{
						isQuoted = false;
					}
				}
				else
				{
					field.Append(c);
				}
				continue;
			}

			switch (c)
			{
			case '"':
				isQuoted = true;
				rowHasContent = true;
				break;
			case ',':
				row.Add(field.ToString());
				field.Length = 0;
				rowHasContent = true;
				break;
			case '\r':
				break;
			case '\n':
				if (rowHasContent || field.Length > 0)
				{
					row.Add(field.ToString());
					m_rows.Add(row);
				}
				row = new List<string>();
				field.Length = 0;
				rowHasContent = false;
				break;
			default:
				field.Append(c);
				rowHasContent = true;
				break;
			}
		}

		if (rowHasContent || field.Length > 0)
		{
			row.Add(field.ToString());
			m_rows.Add(row);
		}
	}
}
