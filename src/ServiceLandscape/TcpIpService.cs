/*
 * Parses one services-file line into a service name, port, protocol class, description and
 * aliases. Each field takes the first matching token, and a field that is already set is kept
 * across repeated ParseServicesLine calls. For example, "sapmsABC\t3600/tcp sapmsXYZ # note" gives
 * Service "ABC", PortNumber "3600", Class "tcp", alias "XYZ" with the same port and class, and
 * Description "# note".
 */
using System.Collections.Generic;
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
	public class TcpIpService
	{
		private string _service;

		private string _class;

		private string _portNumber;

		private string _description;

		public Dictionary<string, TcpIpService> Aliases { get; set; }

		public string Service
		{
			get
			{
				return _service;
			}
			set
			{
				_service = value;
			}
		}

		public string Class
		{
			get
			{
				return _class;
			}
			set
			{
				_class = value;
			}
		}

		public string PortNumber
		{
			get
			{
				return _portNumber;
			}
			set
			{
				_portNumber = value;
			}
		}

		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}

		public TcpIpService(string line)
		{
			ParseServicesLine(line);
		}

		private TcpIpService()
		{
		}

		public void ParseServicesLine(string line)
		{
			if (!line.IsSet())
			{
				return;
			}
			if (line.Contains("\t"))
			{
				line = line.Replace("\t", " ");
			}
			foreach (string token in line.Split(' '))
			{
				if (!token.IsSet())
				{
					continue;
				}
				// "sapms" is removed wherever it occurs in the token.
				if (!Service.IsSet() && token.IsSet() && token.Contains("sapms"))
				{
					Service = token.Replace("sapms", string.Empty);
				}
				else if (!PortNumber.IsSet() && !Class.IsSet() && token.Contains("/"))
				{
					string[] portAndClass = token.Split('/');
					if (portAndClass.Length == 2)
					{
						PortNumber = portAndClass[0];
						Class = portAndClass[1];
					}
				}
				else if (!token.Contains("#") && token.IsSet() && token.Contains("sapms"))
				{
					// An alias copies the port and class known so far, so an alias that comes
					// before the port token gets nulls. A repeated alias name makes Dictionary.Add
					// throw.
					TcpIpService tcpIpService = new TcpIpService
					{
						Service = token.Replace("sapms", string.Empty),
						PortNumber = PortNumber,
						Class = Class
					};
					if (Aliases == null)
					{
						Aliases = new Dictionary<string, TcpIpService>();
					}
					Aliases.Add(tcpIpService.Service, tcpIpService);
				}
				else if (!Description.IsSet() && token.Contains("#"))
				{
					// Keeps the line from its first '#' and stops, so the words of the comment are
					// never parsed as tokens.
					Description = line.Substring(line.IndexOf('#'));
					return;
				}
			}
		}

		public override string ToString()
		{
			return "Service: " + Service + "; Class: " + Class + ";  Port Number: " + PortNumber + "; Description: " + Description;
		}
	}
}
