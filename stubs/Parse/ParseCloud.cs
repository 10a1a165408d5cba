// Stand-in for the Parse SDK's ParseCloud, ParseFile, ParseException and ParseInitializeBehaviour: cloud calls go to Parse.Server.CloudFunctions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Parse.Server;

namespace Parse
{
	public static class ParseCloud
	{
		public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
		{
			return ParseTasks.Later(() => (T)ParseValue.To(CloudFunctions.Call(name, parameters), typeof(T)));
		}
	}

	public class ParseFile
	{
		internal byte[] data;

		public ParseFile(string name, byte[] data) { Name = name; this.data = data; }

		public string Name { get; private set; }

		/// <summary>
		/// Writes to a local files folder, whereas the Parse SDK uploads the bytes to the server's
		/// file storage.
		/// </summary>
		public Task SaveAsync()
		{
			return ParseTasks.Later(() =>
			{
				string path = Path.Combine(UnityEngine.Engine.DataPath, "files", Name);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, data);
				return path;
			});
		}
	}

	public class ParseException : Exception
	{
		public ParseException(string message, Exception cause = null) : base(message, cause) { }
	}

	public class ParseInitializeBehaviour : UnityEngine.MonoBehaviour
	{
		void Awake() { ServerStore.Load(); }
	}
}
