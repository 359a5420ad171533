/*
 * Scans an HTML-like file one character at a time, producing one token per Read call and keeping
 * open elements on a stack of parent-linked nodes. Each Read sorts the token into element, end
 * element, text or a special kind chosen by tag name, fills Tag and Value, then pushes or pops the
 * stack. Start and end tags for html, head, title, body, table, tr and td raise NodeEnter and
 * NodeLeave, along with row and column counters driven by table, tr and td. Callers subscribe to
 * the events, call Read until it returns false, then call Close.
 */
using System;
using System.IO;
using System.Collections.Generic;

public class CXml
{
    /// <summary>
    /// The values are powers of two, but Read assigns exactly one of them per token.
    /// </summary>
    public enum XmlNodeType
    {
        None = 0,
        DocumentType = 1,
        Comment = 2,
        Element = 4,
        EndElement = 8,
        Text = 16,
        Metadata = 32,
        Script = 64
    }

    /// <summary>
    /// Only nodes that get one of these kinds raise NodeEnter or NodeLeave.
    /// </summary>
    public enum NODE
    {
        NONE = 0,
        HTML,
        HEAD,
        TITLE,
        BODY,
        TABLE,
        LINE,
        COLUMN,
    }

    /// <summary>
    /// Parent points to the enclosing open element, so m_node is the top of the stack.
    /// </summary>
    public class XmlNode
    {
        public NODE Node;
        public string Tag;
        public XmlNode Parent;
        public XmlNode(string tag)
        {
            Node = NODE.NONE;

            Tag = tag;

            Parent = null;
        }
    };

    public delegate void NodeEventHandler(XmlNode node, int row, int column);

    public event NodeEventHandler NodeEnter;
    protected void raise_NodeEnter(XmlNode value0, int value1, int value2)
    {
        var fieldValue = NodeEnter;
        if (fieldValue != null)
            fieldValue(value0, value1, value2);
    }

    public event NodeEventHandler NodeLeave;
    protected void raise_NodeLeave(XmlNode value0, int value1, int value2)
    {
        var fieldValue = NodeLeave;
        if (fieldValue != null)
            fieldValue(value0, value1, value2);
    }

    /// <summary>
    /// Kind of the token from the latest Read; it is reset to None at the start of every call.
    /// </summary>
    XmlNodeType m_nodeType = XmlNodeType.None;

    XmlNode m_node;

    /// <summary>
    /// m_row counts tr tags since the last table start and m_column counts td tags since the last
    /// tr, so both are 1-based once a cell opens.
    /// </summary>
    int m_row = 0;

    int m_column = 0;

    StreamReader m_reader;

    /// <summary>
    /// m_tag holds the tag name; m_data holds text content, or whatever follows the tag name inside
    /// the brackets, such as attributes.
    /// </summary>
    List<char> m_tag;
    List<char> m_data;

    public CXml(string filename)
    {
        m_reader = new StreamReader(filename);

        m_tag = new List<char>();
        m_data = new List<char>();
    }

    public XmlNodeType NodeType { get { return m_nodeType; } }

    public string Tag { get { return new string(m_tag.ToArray()); } }

    public string Value { get { return new string(m_data.ToArray()); } }

    public int Row { get { return m_row; } }
    public int Column { get { return m_column; } }

    /// <summary>
    /// Returns false only when the stream ends before any character is taken.
    /// </summary>
    public bool Read()
    {
        var reader = m_reader;

        m_nodeType = XmlNodeType.None;

        m_tag.Clear();
        m_data.Clear();

        bool comment = false;

        // length counts the characters stored so far, so '/' marks an end tag only when it comes
        // directly after '<'.
        int length = 0;

        var value = reader.Read();
        if (value >= 0)
        {
            do
            {
                var ch = (char)value;

                // Control characters such as newlines are never stored, and they end the tag name
                // just as a space does.
                if (char.IsControl(ch))
                {
                    comment = false;
                }
                else
                {
                    bool addData = true;
                    bool closed = false;

                    switch (m_nodeType)
                    {
                        case XmlNodeType.None:
                            if (ch == '<')
                            {
                                m_nodeType = XmlNodeType.Element;

                                // While comment is true, non-space characters go to the tag name
                                // instead of to the data.
                                comment = true;
                                addData = false;
                            }
                            else
                                m_nodeType = XmlNodeType.Text;
                            break;
                        case XmlNodeType.Element:
                        case XmlNodeType.EndElement:
                            // For "</td>", '<' sets Element, '/' switches to EndElement, "td" goes
                            // to m_tag and '>' ends the token.
                            if (ch == '/' && length == 0)
                            {
                                //</tag>
                                m_nodeType = XmlNodeType.EndElement;
                                addData = false;
                            }
                            else if (ch == '>')
                            {
                                closed = true;
                                addData = false;
                            }
                            else if (comment)
                            {
                                addData = false;

                                if (char.IsWhiteSpace(ch))
                                {
                                    comment = false;
                                }
                                else
                                {
                                    length++;
                                    m_tag.Add(ch);
                                }
                            }
                            break;
                    }

                    // '>' ends the token without being stored.
                    if (closed)
                        break;

                    if (addData)
                    {
                        length++;
                        m_data.Add(ch);
                    }
                }

                // Text stops just before the next '<', so that character starts the following
                // Read.
                if (m_nodeType == XmlNodeType.Text && (char)reader.Peek() == '<')
                    break;

                value = reader.Read();
            } while (value >= 0);
        }

        // Lowercasing makes "<TD>" and "<td>" equal. The special names override Element and
        // EndElement, so doctype, comment, meta and script tags never touch the stack.
        string tag = new string(m_tag.ToArray()).ToLower();

        if (tag == "!doctype") m_nodeType = XmlNodeType.DocumentType;
        else if (tag == "!--") m_nodeType = XmlNodeType.Comment;
        else if (tag == "meta") m_nodeType = XmlNodeType.Metadata;
        else if (tag == "script") m_nodeType = XmlNodeType.Script;

        switch (m_nodeType)
        {
            case XmlNodeType.Element:
                add(tag);
                break;
            case XmlNodeType.EndElement:
                del(tag);
                break;
        }

        return m_nodeType != XmlNodeType.None;
    }

    public void Close()
    {
        m_reader.Close();
    }

    /// <summary>
    /// Pushes every start tag, recognized or not. For
    /// "&lt;table&gt;&lt;tr&gt;&lt;td&gt;&lt;td&gt;&lt;tr&gt;&lt;td&gt;", the td enters carry
    /// (1,1), (1,2) and (2,1).
    /// </summary>
    void add(string tag)
    {
        var node = new XmlNode(tag);

        node.Parent = m_node;
        m_node = node;

        if (tag == "html") node.Node = NODE.HTML;
        else if (tag == "head") node.Node = NODE.HEAD;
        else if (tag == "body") node.Node = NODE.BODY;
        else if (tag == "title") node.Node = NODE.TITLE;
        else if (tag == "table") { node.Node = NODE.TABLE; m_row = 0; m_column = 0; }
        else if (tag == "tr") { node.Node = NODE.LINE; m_row++; m_column = 0; }
        else if (tag == "td") { node.Node = NODE.COLUMN; m_column++; }

        if (node.Node != NODE.NONE)
        {
            var fieldValue = NodeEnter;
            if (fieldValue != null)
                fieldValue(node, m_row, m_column);
        }
    }

    /// <summary>
    /// Finds the nearest open node with the same tag and ignores the end tag if there is none.
    /// Otherwise it pops every node down to and including that one, so a td left unclosed is still
    /// left when "&lt;/tr&gt;" arrives.
    /// </summary>
    void del(string tag)
    {
        var node = m_node;

        while (node != null)
        {
            if (node.Tag == tag) break;

            node = node.Parent;
        }

        if (node != null)
        {
            if (m_node != node.Parent)
            {
                do
                {
                    var value0 = m_node;

                    if (value0.Node != NODE.NONE)
                    {
                        var fieldValue = NodeLeave;
                        if (fieldValue != null)
                            fieldValue(value0, m_row, m_column);

                        // The counters are reset only after the event, so the leave handler still
                        // sees the last row and column.
                        if (m_node.Node == NODE.TABLE) { m_row = 0; m_column = 0; }
                    }

                    var value1 = m_node.Parent;

                    m_node = value1;
                } while (m_node != node.Parent);
            }
        }
    }
}
