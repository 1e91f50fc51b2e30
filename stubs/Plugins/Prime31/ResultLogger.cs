// Stand-in for the Prime31 ResultLogger: logs a result object, with dictionaries and lists written out readably.
using System.Collections;
using System.Text;
using UnityEngine;

public static class ResultLogger
{
	public static void logObject(object result)
	{
		Debug.Log(Format(result));
	}

	internal static string Format(object value)
	{
		if (value == null)
		{
			return "null";
		}
		if (value is string)
		{
			return (string)value;
		}
		StringBuilder text = new StringBuilder();
		IDictionary dictionary = value as IDictionary;
		if (dictionary != null)
		{
			text.Append("{");
			foreach (DictionaryEntry entry in dictionary)
			{
				text.Append(text.Length > 1 ? ", " : " ").Append(entry.Key).Append(": ").Append(Format(entry.Value));
			}
			return text.Append(" }").ToString();
		}
		IEnumerable list = value as IEnumerable;
		if (list != null)
		{
			text.Append("[");
			foreach (object item in list)
			{
				text.Append(text.Length > 1 ? ", " : " ").Append(Format(item));
			}
			return text.Append(" ]").ToString();
		}
		return value.ToString();
	}
}
