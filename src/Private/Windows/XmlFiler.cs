/*
 * Keeps a small XML tree under a "UIState" root element and lets callers walk and edit it through
 * one current-node cursor. CreateNode and the MoveTo methods move that cursor down or across the
 * tree. PushCurrentNode and PopCurrentNode save and restore its position. The Read and Write
 * methods get and set typed values as attributes on whatever node the cursor is on. Load replaces
 * the root's contents from a string, and Save returns the root's first child as text.
 */
using System;
using System.Windows;
using Autodesk.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml;

namespace Autodesk.Private.Windows
{
    internal class XmlFiler
    {
        /// <summary>
        /// Name of the attribute that holds a node's cookie, which CreateNode writes and MoveToNode
        /// and CurrentNodeCookie read.
        /// </summary>
        private static readonly string kCookieNodeName = "Cookie";

        private XmlDocument mXmlDocument;
        /// <summary>
        /// Cursor that every move, create, read and write acts on.
        /// </summary>
        private XmlNode mCurrentNode;
        /// <summary>
        /// Positions saved by PushCurrentNode; PopCurrentNode on an empty stack throws
        /// InvalidOperationException.
        /// </summary>
        private Stack<XmlNode> mCurrentNodeStack = new Stack<XmlNode>();

        public XmlFiler()
        {
            CreateXmlDocument();
        }

        public void Load(string xml)
        {
            CreateXmlDocument();
            try
            {
                // The string is parsed as the content of the new "UIState" root, so it may hold
                // several top-level elements; the cursor is left on the root.
                mXmlDocument.DocumentElement.InnerXml = xml;
            }
            catch
            {
                throw;
            }
        }

        public string Save()
        {
            if (null == mXmlDocument || null == mXmlDocument.DocumentElement)
                return null;

            // Only the root's first child is returned, and the root element itself is not, so a
            // tree that Load accepted with several top-level elements saves just the first one.
            XmlNode node = mXmlDocument.DocumentElement.FirstChild;
            if (null == node)
                return null;

            return node.OuterXml;
        }

        public bool IsEmpty
        {
            get
            {
                // True when there is no root, or when the root has neither attributes nor
                // children.
                return (null == mXmlDocument || null == mXmlDocument.DocumentElement || ((mXmlDocument.DocumentElement.Attributes == null || mXmlDocument.DocumentElement.Attributes.Count < 1) && !mXmlDocument.DocumentElement.HasChildNodes));
            }
        }

        public void Reset()
        {
            CreateXmlDocument();
        }

        public void CreateNode(string name)
        {
            CreateNode(name, null);
        }

        public void CreateNode(string name, string cookie)
        {
            CreateNode(name, cookie, false);
        }

        /// <summary>
        /// Unless duplicates are allowed, an existing child with the same name and cookie is reused
        /// and becomes current. A new element is appended under the current node, and the cursor
        /// moves into it and stays there; callers go back up with PopCurrentNode or MoveToRoot.
        /// </summary>
        public void CreateNode(string name, string cookie, bool allowDuplicate)
        {
            // try to find an existing node first
            if (!allowDuplicate && MoveToNode(name, cookie))
                return;

            XmlNode node = mXmlDocument.CreateNode(XmlNodeType.Element, name, null);
            mCurrentNode.AppendChild(node);
            mCurrentNode = node;
            if (null != cookie)
                WriteString(kCookieNodeName, cookie);
        }

        public void MoveToRoot()
        {
            mCurrentNode = mXmlDocument.DocumentElement;
        }

        public bool MoveToNode(string name)
        {
            return MoveToNode(name, null);
        }

        /// <summary>
        /// Searches only the direct children of the current node, by ordinal name. With a cookie, a
        /// child matches only if its Cookie attribute equals it. The first match becomes current;
        /// with no match, the cursor stays put and false is returned.
        /// </summary>
        public bool MoveToNode(string name, string cookie)
        {
            foreach (XmlNode node in mCurrentNode.ChildNodes)
            {
                if (0 != string.CompareOrdinal(node.Name, name))
                    continue;

                XmlNode temp = null;
                if (null != cookie)
                {
                    XmlAttribute attr = node.Attributes.GetNamedItem(kCookieNodeName) as XmlAttribute;
                    if (null != attr && 0 == string.CompareOrdinal(attr.Value, cookie))
                        temp = node;
                }
                else
                    temp = node;

                if (null != temp)
                {
                    mCurrentNode = temp;
                    return true;
                }
            }
            return false;
        }

        public bool MoveToFirstChild()
        {
            if (null == mCurrentNode.FirstChild)
                return false;
            mCurrentNode = mCurrentNode.FirstChild;
            return true;
        }

        public bool MoveToNextSibling()
        {
            if (null == mCurrentNode.NextSibling)
                return false;
            mCurrentNode = mCurrentNode.NextSibling;
            return true;
        }

        public XmlNode CurrentNode
        {
            get { return mCurrentNode; }
        }

        public string CurrentNodeCookie
        {
            get
            {
                XmlAttribute attr = mCurrentNode.Attributes.GetNamedItem(kCookieNodeName) as XmlAttribute;
                if (null != attr)
                    return attr.Value;
                return null;
            }
        }

        public void PushCurrentNode()
        {
            mCurrentNodeStack.Push(mCurrentNode);
        }

        public void PopCurrentNode()
        {
            mCurrentNode = mCurrentNodeStack.Pop();
        }

        /// <summary>
        /// Reorders the current node's children to follow the list, and does nothing if they
        /// already match by reference. Children missing from the list go after it, in their old
        /// order: with children A, B, C and the list [C, A], the result is C, A, B.
        /// </summary>
        public void SetNodeOrder(System.Collections.ObjectModel.Collection<XmlNode> nodes)
        {
            if (nodes.Count == mCurrentNode.ChildNodes.Count)
            {
                bool mismatch = false;
                int idx = 0;
                foreach (XmlNode node in nodes)
                    if (!object.ReferenceEquals(node, mCurrentNode.ChildNodes[idx++]))
                    {
                        mismatch = true;
                        break;
                    }
                if (!mismatch)
                    return;
            }
            System.Collections.ObjectModel.Collection<XmlNode> orphans = new System.Collections.ObjectModel.Collection<XmlNode>();

            // The count is read once because each RemoveChild shrinks ChildNodes, and index 0 is
            // always taken because the remaining children shift down.
            int childCount = mCurrentNode.ChildNodes.Count;
            for (int idx = 0; idx < childCount; idx++)
            {
                XmlNode node = mCurrentNode.ChildNodes[0];
                if (nodes.IndexOf(node) < 0)
                    orphans.Add(node);

                mCurrentNode.RemoveChild(node);
            }
            foreach (XmlNode node in nodes)
                mCurrentNode.AppendChild(node);

            // And append any orphans
            foreach (XmlNode node in orphans)
                mCurrentNode.AppendChild(node);
        }

        #region Value reading/writing methods

        /// <summary>
        /// Returns false and leaves value unchanged if the attribute is absent; Enum.Parse is
        /// case-sensitive and throws on a name the enum lacks.
        /// </summary>
        public bool ReadEnum(string name, Type enumType, ref object value)
        {
            string attr = null;
            if (!ReadString(name, ref attr))
                return false;
            value = Enum.Parse(enumType, attr);
            return true;
        }

        public void WriteEnum(string name, Type enumType, object value)
        {
            string attr = Enum.GetName(enumType, value);
            WriteString(name, attr);
        }

        /// <summary>
        /// double.Parse uses the current culture, matching the ToString format that WriteAttribute
        /// writes with.
        /// </summary>
        public bool ReadDouble(string name, ref double value)
        {
            string attr = GetAttributeValue(name);
            if (null == attr)
                return false;
            value = double.Parse(attr);
            return true;
        }

        public void WriteDouble(string name, double value)
        {
            WriteAttribute(name, value);
        }

        public bool ReadInt(string name, ref int value)
        {
            string attr = GetAttributeValue(name);
            if (null == attr)
                return false;
            value = int.Parse(attr);
            return true;
        }

        public void WriteInt(string name, int value)
        {
            WriteAttribute(name, value);
        }

        public bool ReadBoolean(string name, ref bool value)
        {
            string attr = GetAttributeValue(name);
            if (null == attr)
                return false;
            value = bool.Parse(attr);
            return true;
        }

        public void WriteBoolean(string name, bool value)
        {
            WriteAttribute(name, value);
        }

        public bool ReadString(string name, ref string value)
        {
            string attr = GetAttributeValue(name);
            if (null == attr)
                return false;
            value = attr;
            return true;
        }

        public void WriteString(string name, string value)
        {
            WriteAttribute(name, value);
        }

        #endregion

        #region Utility methods

        private void CreateXmlDocument()
        {
            mXmlDocument = new XmlDocument();
            // Each call discards the previous tree and puts the cursor on the new empty root.
            mCurrentNode = mXmlDocument.CreateElement("UIState");
            mXmlDocument.AppendChild(mCurrentNode);
        }

        /// <summary>
        /// Overwrites an existing attribute of that name, or else appends a new one, so a value is
        /// stored once per node.
        /// </summary>
        private void WriteAttribute(string name, object obj)
        {
            XmlAttribute attr = mCurrentNode.Attributes.GetNamedItem(name) as XmlAttribute;
            if (null == attr)
            {
                attr = mXmlDocument.CreateAttribute(name);
                mCurrentNode.Attributes.Append(attr);
            }
            attr.Value = obj.ToString();
        }

        private void DeleteAttribute(string name)
        {
            mCurrentNode.Attributes.RemoveNamedItem(name);
        }

        /// <summary>
        /// A null return means the attribute is absent, which each Read method turns into false.
        /// </summary>
        private String GetAttributeValue(string name)
        {
            XmlAttribute attr = mCurrentNode.Attributes.GetNamedItem(name) as XmlAttribute;
            if (null == attr)
                return null;

            return attr.Value;
        }

        #endregion
    }
}
