/*
 * Builds, once in the static constructor, a read-only list of T from a CSV text asset in Resources
 * named after T's namespace and name. The text is split into rows of cells, the row naming the
 * most of T's instance fields becomes the header, and each later row becomes a new T whose
 * matching fields are set by reflection. An exception outside a single field's conversion ends
 * loading with the rows built so far, so a missing asset gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// If type <c>typeof(T).Namespace != null</c>, path will be <c>T.Namespace.Split('.').Join('/') + "." + T.Name</c><br/>
/// If type <c>typeof(T).Namespace == null</c>, path will be <c>T.Name</c>
/// </summary>
public static class Sheet<T> where T : class
{
	private static readonly ReadOnlyCollection<T> data;
	public static ReadOnlyCollection<T> Data { get { return data; } }

	static Sheet()
	{
		List<T> tempData = new List<T>();

		try
		{
			ReadOnlyCollection<FieldInfo> fields = Array.AsReadOnly(typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic));
			List<ReadOnlyCollection<string>> parsedRows = new List<ReadOnlyCollection<string>>();
			ReadOnlyCollection<ReadOnlyCollection<string>> rows = parsedRows.AsReadOnly();
			// Namespace Game.Items and type Weapon give "Game/Items.Weapon"; a type with no
			// namespace gives just "Weapon".
			string text = Resources.Load<TextAsset>((typeof(T).Namespace ?? "").Replace(".", "/") + (typeof(T).Namespace != null ? "." : "") + typeof(T).Name).text;
			if (!string.IsNullOrEmpty(text))
			{
				int i = 0;
				List<string> cells = new List<string>();
				for (; i < text.Length; i++)
				{
					// A quoted cell runs to the next lone quote and keeps commas and line breaks;
					// an unquoted cell ends at a comma, CR or LF.
					bool quoted = text[i] == '\"';
					if (quoted)
						i++;

					int start = i;
					for (; i < text.Length; i++)
						if (!quoted && (text[i] == ',' || text[i] == '\n' || text[i] == '\r'))
							break;
						else if (quoted && text[i] == '"')
						{
							// A doubled quote is stepped over here and collapsed below, so "a""b"
							// yields a"b.
							if (i < text.Length - 1 && text[i + 1] == '"')
								i++;
							else
								break;
						}

					cells.Add(text.Substring(start, i - start).Replace("\"\"", "\""));
					if (quoted)
						i++;

					if (i >= text.Length || text[i] == '\n' || text[i] == '\r')
					{
						parsedRows.Add(cells.AsReadOnly());
						cells = new List<string>();
						if (i < text.Length - 1 && text[i] == '\r' && text[i + 1] == '\n')
							i++;
					}
				}
			}

			if (rows != null && rows.Count > 0)
			{
				int headerIndex = -1;
				List<int> headerRows = new List<int>();
				int bestMatchCount = 0;
				// With fields id and name, an "id,name,notes" row scores 2. Rows tying the best
				// score are recorded so repeated header rows are skipped, while headerIndex keeps
				// the first one.
				for (int i = 0; i < rows.Count; i++)
				{
					int matchCount = 0;
					foreach (FieldInfo fieldInfo in fields)
						for (int cell = 0; cell < rows[i].Count; cell++)
							if (rows[i][cell] == fieldInfo.Name)
							{
								matchCount++;
								break;
							}

					if (matchCount > 0)
					{
						if (bestMatchCount < matchCount)
						{
							headerRows.Clear();
							bestMatchCount = matchCount;
							headerIndex = i;
						}

						if (bestMatchCount == matchCount)
							headerRows.Add(i);
					}
				}
				if (headerIndex != -1)
					for (int i = headerIndex + 1; i < rows.Count; i++)
						if (!headerRows.Contains(i))
						{
							T row = typeof(T).GetConstructor(Type.EmptyTypes).Invoke(new object[0]) as T;
							bool anyValueSet = false;
							foreach (FieldInfo currentField in fields)
								for (int column = 0; column < rows[i].Count && column < rows[headerIndex].Count; column++)
								{
									if (rows[headerIndex][column] == currentField.Name)
									{
										try
										{
											if (currentField.FieldType.IsEnum)
												currentField.SetValue(row, Enum.Parse(currentField.FieldType, rows[i][column]));
											else
											{
												string value = rows[i][column];
												// A comma decimal separator is accepted, so "1,5"
												// parses as 1.5.
												if (currentField.FieldType == typeof(float) || currentField.FieldType == typeof(double))
													value = value.Replace(',', '.');

												currentField.SetValue(row, Convert.ChangeType(value, currentField.FieldType, CultureInfo.InvariantCulture));
											}

											// Rows holding only blank strings or failed
											// conversions are dropped.
											if (currentField.FieldType != typeof(string) || !string.IsNullOrEmpty(rows[i][column]))
												anyValueSet = true;
										}
										catch (Exception e) { }
										break;
									}
								}

							if (anyValueSet)
								tempData.Add(row);
						}
			}
		}
		catch (Exception e) { }

		data = tempData.AsReadOnly();
	}
}
