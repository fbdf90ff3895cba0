namespace Autodesk.Private.InfoCenter
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    /// <summary>
    ///  XML Serializer Generation code
    /// </summary>
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.40")]
    [DebuggerStepThroughAttribute()]
    internal class XmlSerializerICXmlSourceTree : System.Xml.Serialization.XmlSerializer {
                
        public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader) {
            return xmlReader.IsStartElement("ICXmlSourceTree", @"");
        }
        
        protected override void Serialize(System.Object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterICXmlSourceTree)writer).Write7_ICXmlSourceTree(objectToSerialize);
        }
        
        protected override System.Object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            return ((XmlSerializationReaderICXmlSourceTree)reader).Read7_ICXmlSourceTree();
        }
        
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader() {
            return new XmlSerializationReaderICXmlSourceTree();
        }
        
        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter() {
            return new XmlSerializationWriterICXmlSourceTree();
        }
    }
    
    /// <summary>
    ///  XML Deserializer implementation 
    /// </summary>
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.40")]
    [DebuggerStepThroughAttribute()]
    internal class XmlSerializationReaderICXmlSourceTree : System.Xml.Serialization.XmlSerializationReader {
        
        private string id1_ICXmlSourceTree;
        private string id10_ID;
        private string id11_Name;
        private string id12_Url;
        private string id13_Group;
        private string id14_Description;
        private string id15_ICXmlString;
        private string id16_xlate;
        private string id17_UID;
        private string id2_Item;
        private string id3_SearchLocations;
        private string id4_RssFeeds;
        private string id5_ICXmlItemList;
        private string id6_Item;
        private string id7_ICXmlItem;
        private string id8_DisplayNum;
        private string id9_Enabled;
        
        protected override void InitIDs() {
            this.id17_UID = this.Reader.NameTable.Add(@"UID");
            this.id6_Item = this.Reader.NameTable.Add(@"Item");
            this.id9_Enabled = this.Reader.NameTable.Add(@"Enabled");
            this.id1_ICXmlSourceTree = this.Reader.NameTable.Add(@"ICXmlSourceTree");
            this.id16_xlate = this.Reader.NameTable.Add(@"xlate");
            this.id5_ICXmlItemList = this.Reader.NameTable.Add(@"ICXmlItemList");
            this.id10_ID = this.Reader.NameTable.Add(@"ID");
            this.id4_RssFeeds = this.Reader.NameTable.Add(@"RssFeeds");
            this.id2_Item = this.Reader.NameTable.Add(@"");
            this.id14_Description = this.Reader.NameTable.Add(@"Description");
            this.id13_Group = this.Reader.NameTable.Add(@"Group");
            this.id11_Name = this.Reader.NameTable.Add(@"Name");
            this.id7_ICXmlItem = this.Reader.NameTable.Add(@"ICXmlItem");
            this.id8_DisplayNum = this.Reader.NameTable.Add(@"DisplayNum");
            this.id15_ICXmlString = this.Reader.NameTable.Add(@"ICXmlString");
            this.id12_Url = this.Reader.NameTable.Add(@"Url");
            this.id3_SearchLocations = this.Reader.NameTable.Add(@"SearchLocations");
        }
        
        private ICXmlString Read3_ICXmlString(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (checkType) {
                if (((xsiType == null) 
                            || (((object)(xsiType.Name) == (object)(this.id15_ICXmlString))
                            && ((object)(xsiType.Namespace) == (object)(this.id2_Item))))) {
                }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if ((isNull == true)) {
                return null;
            }

            ICXmlString ro = new ICXmlString();
            bool[] paramsRead = new bool[3];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)(this.Reader.LocalName) == (object)(this.id16_xlate)) && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    ro.mXlate = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object)(this.Reader.LocalName) == (object)(this.id17_UID)) && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    ro.mUid = System.Xml.XmlConvert.ToInt64(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(ro)), ":xlate, :UID");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return ro;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                string tmpStr = null;
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    this.UnknownNode(((object)(ro)), "");
                }
                else {
                    if ((((((this.Reader.NodeType == System.Xml.XmlNodeType.Text) 
                                    || (this.Reader.NodeType == System.Xml.XmlNodeType.CDATA)) 
                                    || (this.Reader.NodeType == System.Xml.XmlNodeType.Whitespace)) 
                                    || (this.Reader.NodeType == System.Xml.XmlNodeType.SignificantWhitespace)))) {
                        tmpStr = this.ReadString(tmpStr, false);
                        ro.Name = tmpStr;
                    }
                    else {
                        this.UnknownNode(((object)(ro)), "");
                    }
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            this.ReadEndElement();
            return ro;
        }
        
        private ICXmlItem Read4_ICXmlItem(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (checkType) {
                if (((xsiType == null) 
                            || (((object)(xsiType.Name) == (object)(this.id7_ICXmlItem))
                            && ((object)(xsiType.Namespace) == (object)(this.id2_Item))))) {
                }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if ((isNull == true)) {
                return null;
            }
            
            ICXmlItem ro = new ICXmlItem();
            bool[] paramsRead = new bool[7];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[1] && ((object)(this.Reader.LocalName) == (object)(this.id8_DisplayNum)) && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    ro.DisplayNum = System.Xml.XmlConvert.ToInt32(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object)(this.Reader.LocalName) == (object)(this.id9_Enabled)) && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    ro.Enabled = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!paramsRead[6] && ((object)(this.Reader.LocalName) == (object)(this.id10_ID)) && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    ro.Uid = System.Xml.XmlConvert.ToInt64(this.Reader.Value);
                    paramsRead[6] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(ro)), ":DisplayNum, :Enabled, :ID");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return ro;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations1 = 0;
            int readerCount1 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (!paramsRead[0] && ((object)(this.Reader.LocalName) == (object)(this.id11_Name)) && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        ro.Name = this.Read3_ICXmlString(false, true);
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[3] && ((object)(this.Reader.LocalName) == (object)(this.id12_Url)) && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        ro.Url = this.Read3_ICXmlString(false, true);
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] && ((object)(this.Reader.LocalName) == (object)(this.id13_Group)) && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        ro.Group = this.Read3_ICXmlString(false, true);
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] && ((object)(this.Reader.LocalName) == (object)(this.id14_Description)) && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        ro.Description = this.Read3_ICXmlString(false, true);
                        paramsRead[5] = true;
                    }
                    else {
                        this.UnknownNode(((object)(ro)), ":Name, :Url, :Group, :Description");
                    }
                }
                else {
                    this.UnknownNode(((object)(ro)), ":Name, :Url, :Group, :Description");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            this.ReadEndElement();
            return ro;
        }
        
        private ICXmlItemList Read5_ICXmlItemList(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (checkType) {
                if (((xsiType == null) 
                            || (((object)(xsiType.Name) == (object)(this.id5_ICXmlItemList))
                            && ((object)(xsiType.Namespace) == (object)(this.id2_Item))))) {
                }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if ((isNull == true)) {
                return null;
            }
            
            ICXmlItemList ro = new ICXmlItemList();
            ICXmlItem[] a_0 = null;
            int ca_0 = 0;
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(ro)));
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                ro.Items = ((ICXmlItem[])(this.ShrinkArray(((System.Array)(a_0)), ca_0, typeof(ICXmlItem), true)));
                return ro;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations2 = 0;
            int readerCount2 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((object)(this.Reader.LocalName) == (object)(this.id6_Item)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        a_0 = ((ICXmlItem[])(this.EnsureArrayIndex(((System.Array)(a_0)), ca_0, typeof(ICXmlItem))));
                        a_0[ca_0++] = this.Read4_ICXmlItem(false, true);
                    }
                    else {
                        this.UnknownNode(((object)(ro)), ":Item");
                    }
                }
                else {
                    this.UnknownNode(((object)(ro)), ":Item");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations2, ref readerCount2);
            }
            ro.Items = ((ICXmlItem[])(this.ShrinkArray(((System.Array)(a_0)), ca_0, typeof(ICXmlItem), true)));
            this.ReadEndElement();
            return ro;
        }
        
        private ICXmlSourceTree Read6_ICXmlSourceTree(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (checkType) {
                if (((xsiType == null) 
                            || (((object)(xsiType.Name) == (object)(this.id1_ICXmlSourceTree))
                            && ((object)(xsiType.Namespace) == (object)(this.id2_Item))))) {
                }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if ((isNull == true)) {
                return null;
            }
            
            ICXmlSourceTree ro = new ICXmlSourceTree();
            bool[] paramsRead = new bool[2];
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(ro)));
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return ro;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations3 = 0;
            int readerCount3 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (!paramsRead[0] && ((object)(this.Reader.LocalName) == (object)(this.id3_SearchLocations)) && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        ro.mSearchLocations = this.Read5_ICXmlItemList(false, true);
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object)(this.Reader.LocalName) == (object)(this.id4_RssFeeds)) && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        ro.mRssFeeds = this.Read5_ICXmlItemList(false, true);
                        paramsRead[1] = true;
                    }
                    else {
                        this.UnknownNode(((object)(ro)), ":SearchLocations, :RssFeeds");
                    }
                }
                else {
                    this.UnknownNode(((object)(ro)), ":SearchLocations, :RssFeeds");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations3, ref readerCount3);
            }
            this.ReadEndElement();
            return ro;
        }
        
        public System.Object Read7_ICXmlSourceTree() {
            object o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((object)(this.Reader.LocalName) != (object)(this.id1_ICXmlSourceTree)) 
                            || ((object)(this.Reader.NamespaceURI) != (object)(this.id2_Item)))
                    throw this.CreateUnknownNodeException();
                o = this.Read6_ICXmlSourceTree(true, true);
            }
            else {
                this.UnknownNode(((object)(null)), ":ICXmlSourceTree");
            }
            return ((object)(o));
        }
        
        protected override void InitCallbacks() {
        }
    }
    
    /// <summary>
    ///  XML Serializer implementation 
    /// </summary>
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.40")]
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    internal class XmlSerializationWriterICXmlSourceTree : System.Xml.Serialization.XmlSerializationWriter {
        
        private void Write3_ICXmlString(string n, string ns, ICXmlString o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(ICXmlString))) {
                     throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"ICXmlString", @"");
            }
            this.WriteAttribute(@"xlate", @"", System.Xml.XmlConvert.ToString(((bool)(o.mXlate))));
            this.WriteAttribute(@"UID", @"", System.Xml.XmlConvert.ToString(((long)(o.mUid))));
            if ((o.Name != null)) {
                this.WriteValue(((string)(o.Name)));
            }
            this.WriteEndElement(o);
        }
        
        private void Write4_ICXmlItem(string n, string ns, ICXmlItem o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(ICXmlItem))) {
                     throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"ICXmlItem", @"");
            }
            this.WriteAttribute(@"DisplayNum", @"", System.Xml.XmlConvert.ToString(((int)(o.DisplayNum))));
            this.WriteAttribute(@"Enabled", @"", System.Xml.XmlConvert.ToString(((bool)(o.Enabled))));
            this.WriteAttribute(@"ID", @"", System.Xml.XmlConvert.ToString(((long)(o.Uid))));
            this.Write3_ICXmlString(@"Name", @"", ((ICXmlString)(o.Name)), false, false);
            this.Write3_ICXmlString(@"Url", @"", ((ICXmlString)(o.Url)), false, false);
            this.Write3_ICXmlString(@"Group", @"", ((ICXmlString)(o.Group)), false, false);
            this.Write3_ICXmlString(@"Description", @"", ((ICXmlString)(o.Description)), false, false);
            this.WriteEndElement(o);
        }
        
        private void Write5_ICXmlItemList(string n, string ns, ICXmlItemList o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(ICXmlItemList))) {
                     throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"ICXmlItemList", @"");
            }
            if ((o.Items != null)) {
                ICXmlItem[] a_0 = ((ICXmlItem[])(o.Items));
                if ((a_0 != null)) {
                    for (int ia_0 = 0; (ia_0 < a_0.Length); ia_0++) {
                        this.Write4_ICXmlItem(@"Item", @"", ((ICXmlItem)(a_0[ia_0])), false, false);
                    }
                }
            }
            this.WriteEndElement(o);
        }
        
        private void Write6_ICXmlSourceTree(string n, string ns, ICXmlSourceTree o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(ICXmlSourceTree))) {
                     throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"ICXmlSourceTree", @"");
            }
            this.Write5_ICXmlItemList(@"SearchLocations", @"", ((ICXmlItemList)(o.mSearchLocations)), false, false);
            this.Write5_ICXmlItemList(@"RssFeeds", @"", ((ICXmlItemList)(o.mRssFeeds)), false, false);
            this.WriteEndElement(o);
        }
        
        public void Write7_ICXmlSourceTree(object o) {
            WriteStartDocument();
            if ((o == null)) {
                this.WriteNullTagLiteral(@"ICXmlSourceTree", @"");
                return;
            }
            TopLevelElement();
            this.Write6_ICXmlSourceTree("ICXmlSourceTree", @"", ((ICXmlSourceTree)(o)), true, false);
        }
        
        protected override void InitCallbacks() {
        }
    }
}
