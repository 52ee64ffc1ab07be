using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Interop.Office.Core
{
	/// <summary>
	/// 工具集目录下的配置文件，每行 "键=值"
	/// </summary>
	internal class cfgInfo
	{
		internal string getValue(string key, string file)
		{
			Dictionary<string, string> values = Read(file);
			return values.ContainsKey(key) ? values[key] : "";
		}

		internal void setValue(string key, string value, string file)
		{
			Dictionary<string, string> values = Read(file);
			values[key] = value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in values)
			{
				lines.Add(kv.Key + "=" + kv.Value);
			}
			File.WriteAllLines(Path.Combine(AllData.StartUpPath, file), lines, Encoding.UTF8);
		}

		private Dictionary<string, string> Read(string file)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			string path = Path.Combine(AllData.StartUpPath, file);
			if (File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
				{
					int i = line.IndexOf('=');
					if (i > 0) values[line.Substring(0, i)] = line.Substring(i + 1);
				}
			}
			return values;
		}
	}
}
