// Stand-in for WinRT's Windows.Data.Xml.Dom, which exists only on Windows: the members that
// Bridge.Toast calls, handing the DOM work on to System.Xml.
namespace Windows.Data.Xml.Dom;

public sealed class XmlDocument
{
    private readonly System.Xml.XmlDocument _document = new();

    public void LoadXml(string xml)
    {
        _document.LoadXml(xml);
    }

    public string GetXml()
    {
        return _document.OuterXml;
    }

    public XmlNodeList GetElementsByTagName(string tagName)
    {
        return new XmlNodeList(_document.GetElementsByTagName(tagName));
    }

    public XmlNode CreateTextNode(string data)
    {
        return new XmlNode(_document.CreateTextNode(data));
    }
}

public sealed class XmlNodeList
{
    private readonly System.Xml.XmlNodeList _nodes;

    internal XmlNodeList(System.Xml.XmlNodeList nodes)
    {
        _nodes = nodes;
    }

    public XmlNode this[int index] => new(_nodes[index]);
}

public sealed class XmlNamedNodeMap
{
    private readonly System.Xml.XmlAttributeCollection _attributes;

    internal XmlNamedNodeMap(System.Xml.XmlAttributeCollection attributes)
    {
        _attributes = attributes;
    }

    public XmlNode GetNamedItem(string name)
    {
        // A name the map lacks gives an XmlNode wrapping null here, whose members then throw,
        // unlike WinRT's GetNamedItem, which returns null.
        return new XmlNode(_attributes.GetNamedItem(name));
    }
}

public sealed class XmlNode
{
    private readonly System.Xml.XmlNode _node;

    internal XmlNode(System.Xml.XmlNode node)
    {
        _node = node;
    }

    public XmlNamedNodeMap Attributes => new(_node.Attributes);

    public object NodeValue
    {
        get => _node.Value;
        set => _node.Value = value?.ToString();
    }

    public XmlNode AppendChild(XmlNode child)
    {
        return new XmlNode(_node.AppendChild(child._node));
    }
}
