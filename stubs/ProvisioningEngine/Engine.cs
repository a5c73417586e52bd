// Stand-in for the provisioning engine that the web services (006) submit their requests to.
// It runs nothing: it appends each request to the log file named by the EngineLogFile setting and
// answers with <EngineResponseFolder>/<namespace>/<procedure>.xml when that file exists, otherwise
// with a response whose data is a copy of the request's data. Relative paths are taken from the
// application's folder.
using System;
using System.Configuration;
using System.IO;
using System.Xml;

namespace ProvisioningEngine
{
	public class Engine
	{
		static readonly object logLock = new object();

		public string Submit(string requestXml)
		{
			XmlDocument request = new XmlDocument();
			request.XmlResolver = null;
			request.LoadXml(requestXml);
			lock (logLock)
			{
				string log = Setting("EngineLogFile");
				Directory.CreateDirectory(Path.GetDirectoryName(log));
				File.AppendAllText(log, request.OuterXml + Environment.NewLine);
			}
			XmlElement root = request.DocumentElement;
			string file = Path.Combine(Setting("EngineResponseFolder"), root.GetAttribute("namespace"), root.GetAttribute("procedure") + ".xml");
			if (File.Exists(file))
				return File.ReadAllText(file);

			XmlDocument response = new XmlDocument();
			XmlElement data = response.CreateElement("data");
			response.AppendChild(response.CreateElement("response")).AppendChild(data);
			XmlNode requestData = request.SelectSingleNode("request/data");
			if (requestData != null)
				foreach (XmlNode n in requestData.ChildNodes)
					data.AppendChild(response.ImportNode(n, true));
			return response.OuterXml;
		}

		static string Setting(string name)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings[name]);
		}
	}
}
