// Stand-in for Windows' WMI (System.Management), which these machines do not have. It serves
// WMI instances from a plain data file named by the environment variable WMI_DATA_FILE: one
// instance a line, tab-separated, first the class name or query text, then name=value pairs
// ("True" and "False" become booleans). With no file, or no line for a class, a collection is
// empty. As in WMI, asking an instance for a property it does not have throws.
using System;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
	public class PropertyData
	{
		public object Value;
	}

	public class ManagementObject
	{
		public readonly Dictionary<string, PropertyData> Properties = new Dictionary<string, PropertyData>();

		public object this[string propertyName]
		{
			get { return Properties[propertyName].Value; }
		}
	}

	public class ManagementObjectCollection : List<ManagementObject>
	{
		internal static ManagementObjectCollection Load(string className)
		{
			ManagementObjectCollection instances = new ManagementObjectCollection();
			string fileName = Environment.GetEnvironmentVariable("WMI_DATA_FILE");
			if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
				return instances;
			foreach (string line in File.ReadAllLines(fileName))
			{
				string[] fields = line.Split('\t');
				if (fields[0] != className)
					continue;
				ManagementObject instance = new ManagementObject();
				for (int i = 1; i < fields.Length; i++)
				{
					string[] pair = fields[i].Split('=', 2);
					bool flag;
					instance.Properties[pair[0]] = new PropertyData { Value = bool.TryParse(pair[1], out flag) ? (object)flag : pair[1] };
				}
				instances.Add(instance);
			}
			return instances;
		}
	}

	public class ManagementClass
	{
		private readonly string path;

		public ManagementClass(string path) { this.path = path; }

		public ManagementObjectCollection GetInstances() { return ManagementObjectCollection.Load(path); }
	}

	public class ManagementObjectSearcher
	{
		private readonly string query;

		public ManagementObjectSearcher(string query) { this.query = query; }

		public ManagementObjectCollection Get() { return ManagementObjectCollection.Load(query); }
	}
}
