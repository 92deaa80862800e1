// Replaces the CookComputing.XmlRpc library: the URL and method attributes and a proxy that makes XML-RPC calls over HTTP
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security;
using System.Text;
using System.Xml;

namespace CookComputing.XmlRpc
{
	[AttributeUsage(AttributeTargets.Interface)]
	public class XmlRpcUrlAttribute : Attribute
	{
		public string Uri;

		public XmlRpcUrlAttribute(string uri)
		{
			Uri = uri;
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class XmlRpcMethodAttribute : Attribute
	{
		public string Method;

		public XmlRpcMethodAttribute(string method)
		{
			Method = method;
		}
	}

	// Create gives a transparent proxy of the interface; each call is posted as a methodCall to the interface's XmlRpcUrl
	public class XmlRpcProxyGen : RealProxy
	{
		private string _url;

		private XmlRpcProxyGen(Type type) : base(type)
		{
			_url = ((XmlRpcUrlAttribute)Attribute.GetCustomAttribute(type, typeof(XmlRpcUrlAttribute))).Uri;
		}

		public static object Create(Type type)
		{
			return new XmlRpcProxyGen(type).GetTransparentProxy();
		}

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage call = (IMethodCallMessage)msg;
			MethodInfo method = (MethodInfo)call.MethodBase;
			try
			{
				XmlRpcMethodAttribute attr = (XmlRpcMethodAttribute)Attribute.GetCustomAttribute(method, typeof(XmlRpcMethodAttribute));
				StringBuilder s = new StringBuilder("<?xml version=\"1.0\"?><methodCall><methodName>");
				s.Append(SecurityElement.Escape(attr != null ? attr.Method : method.Name)).Append("</methodName><params>");
				foreach (object arg in call.Args)
				{
					s.Append("<param>");
					Write(s, arg);
					s.Append("</param>");
				}
				s.Append("</params></methodCall>");
				byte[] body = Encoding.UTF8.GetBytes(s.ToString());

				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_url);
				request.Method = "POST";
				request.ContentType = "text/xml";
				request.ContentLength = body.Length;
				using (Stream stream = request.GetRequestStream())
				{
					stream.Write(body, 0, body.Length);
				}
				XmlDocument doc = new XmlDocument();
				using (WebResponse response = request.GetResponse())
				{
					doc.Load(response.GetResponseStream());
				}

				XmlNode fault = doc.SelectSingleNode("/methodResponse/fault/value");
				if (fault != null)
				{
					Hashtable f = (Hashtable)Read(fault);
					throw new Exception("XML-RPC fault " + f["faultCode"] + ": " + f["faultString"]);
				}
				object ret = Read(doc.SelectSingleNode("/methodResponse/params/param/value"));
				if (method.ReturnType.IsArray)
				{
					object[] values = (object[])ret;
					Array typed = Array.CreateInstance(method.ReturnType.GetElementType(), values.Length);
					Array.Copy(values, typed, values.Length);
					ret = typed;
				}
				return new ReturnMessage(ret, null, 0, call.LogicalCallContext, call);
			}
			catch (Exception e)
			{
				return new ReturnMessage(e, call);
			}
		}

		private static void Write(StringBuilder s, object value)
		{
			s.Append("<value>");
			if (value is bool)
			{
				s.Append("<boolean>").Append((bool)value ? "1" : "0").Append("</boolean>");
			}
			else if (value is int)
			{
				s.Append("<int>").Append(value).Append("</int>");
			}
			else if (value is Array)
			{
				s.Append("<array><data>");
				foreach (object o in (Array)value)
				{
					Write(s, o);
				}
				s.Append("</data></array>");
			}
			else
			{
				s.Append("<string>").Append(SecurityElement.Escape((string)value)).Append("</string>");
			}
			s.Append("</value>");
		}

		private static object Read(XmlNode value)
		{
			XmlElement e = value.SelectSingleNode("*") as XmlElement;
			if (e == null)
			{
				return value.InnerText;
			}
			switch (e.Name)
			{
				case "boolean":
					return e.InnerText.Trim() == "1";
				case "int":
				case "i4":
					return int.Parse(e.InnerText.Trim());
				case "array":
					ArrayList list = new ArrayList();
					foreach (XmlNode v in e.SelectNodes("data/value"))
					{
						list.Add(Read(v));
					}
					return list.ToArray();
				case "struct":
					Hashtable members = new Hashtable();
					foreach (XmlNode m in e.SelectNodes("member"))
					{
						members[m.SelectSingleNode("name").InnerText] = Read(m.SelectSingleNode("value"));
					}
					return members;
				default:
					return e.InnerText;
			}
		}
	}
}
