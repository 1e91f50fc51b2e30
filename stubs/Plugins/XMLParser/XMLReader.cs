// Stand-in for the XMLNode/XMLReader parser, reading the document with System.Xml.
using System.Collections.Generic;
using System.Text;
using System.Xml;

public class XMLNode
{
	public string TagName;
	public string Value;
	public Dictionary<string, string> Attributes = new Dictionary<string, string>();
	public List<XMLNode> Children = new List<XMLNode>();
}

public class XMLReader
{
	public XMLNode Read(string xml)
	{
		XmlDocument document = new XmlDocument();
		document.LoadXml(xml.TrimStart('\uFEFF'));
		return Build(document.DocumentElement);
	}

	private static XMLNode Build(XmlElement element)
	{
		XMLNode node = new XMLNode { TagName = element.Name };
		StringBuilder text = new StringBuilder();
		foreach (XmlAttribute attribute in element.Attributes)
		{
			node.Attributes[attribute.Name] = attribute.Value;
		}
		foreach (XmlNode child in element.ChildNodes)
		{
			if (child is XmlElement)
			{
				node.Children.Add(Build((XmlElement)child));
			}
			else if (child is XmlText || child is XmlCDataSection || child is XmlSignificantWhitespace)
			{
				text.Append(child.Value);
			}
		}
		node.Value = text.ToString();
		return node;
	}
}
