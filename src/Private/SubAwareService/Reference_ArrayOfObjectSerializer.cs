namespace Autodesk.Private.SubAwareService {
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Diagnostics;
    using System.Collections;
    
    
#pragma warning disable 1591

    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "2.0.50727.9151")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal sealed class ArrayOfObjectSerializer : XmlSerializerSubAwareService {
        
        public override System.Boolean CanDeserialize(XmlReader xmlReader) {
            return xmlReader.IsStartElement("getSubAwareStatus", "http://pointa.autodesk.com/SubAwareService");
        }
        
        protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterSubAwareService)(writer)).Write1_getSubAwareStatus(((object[])(objectToSerialize)));
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "2.0.50727.9151")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal sealed class ArrayOfObjectSerializer1 : XmlSerializerSubAwareService {
        
        public override System.Boolean CanDeserialize(XmlReader xmlReader) {
            return xmlReader.IsStartElement("getSubAwareStatusResponse", "http://pointa.autodesk.com/SubAwareService");
        }
        
        protected override object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            return ((XmlSerializationReaderSubAwareService)(reader)).Read1_getSubAwareStatusResponse();
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "2.0.50727.9151")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal sealed class ArrayOfObjectSerializer2 : XmlSerializerSubAwareService {
        
        public override System.Boolean CanDeserialize(XmlReader xmlReader) {
            return xmlReader.IsStartElement("getSubAwareStatusInHeaders", "http://pointa.autodesk.com/SubAwareService");
        }
        
        protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterSubAwareService)(writer)).Write2_getSubAwareStatusInHeaders(((object[])(objectToSerialize)));
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "2.0.50727.9151")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal sealed class ArrayOfObjectSerializer3 : XmlSerializerSubAwareService {
        
        public override System.Boolean CanDeserialize(XmlReader xmlReader) {
            return xmlReader.IsStartElement("getSubAwareStatusResponseOutHeaders", "http://pointa.autodesk.com/SubAwareService");
        }
        
        protected override object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            return ((XmlSerializationReaderSubAwareService)(reader)).Read2_Item();
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "2.0.50727.9151")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal sealed class ArrayOfObjectSerializer4 : XmlSerializerSubAwareService {
        
        public override System.Boolean CanDeserialize(XmlReader xmlReader) {
            return xmlReader.IsStartElement("getElearningCourses", "http://pointa.autodesk.com/SubAwareService");
        }
        
        protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterSubAwareService)(writer)).Write3_getElearningCourses(((object[])(objectToSerialize)));
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "2.0.50727.9151")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal sealed class ArrayOfObjectSerializer5 : XmlSerializerSubAwareService {
        
        public override System.Boolean CanDeserialize(XmlReader xmlReader) {
            return xmlReader.IsStartElement("getElearningCoursesResponse", "http://pointa.autodesk.com/SubAwareService");
        }
        
        protected override object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            return ((XmlSerializationReaderSubAwareService)(reader)).Read3_getElearningCoursesResponse();
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "2.0.50727.9151")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal sealed class ArrayOfObjectSerializer6 : XmlSerializerSubAwareService {
        
        public override System.Boolean CanDeserialize(XmlReader xmlReader) {
            return xmlReader.IsStartElement("getElearningCoursesInHeaders", "http://pointa.autodesk.com/SubAwareService");
        }
        
        protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterSubAwareService)(writer)).Write4_getElearningCoursesInHeaders(((object[])(objectToSerialize)));
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "2.0.50727.9151")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal sealed class ArrayOfObjectSerializer7 : XmlSerializerSubAwareService {
        
        public override System.Boolean CanDeserialize(XmlReader xmlReader) {
            return xmlReader.IsStartElement("getElearningCoursesResponseOutHeaders", "http://pointa.autodesk.com/SubAwareService");
        }
        
        protected override object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            return ((XmlSerializationReaderSubAwareService)(reader)).Read4_Item();
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "2.0.50727.9151")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal class XmlSerializationReaderSubAwareService : System.Xml.Serialization.XmlSerializationReader {
        
        private string id1_result;

        private string id2_Item;

        private string id3_string;

        private string id4_Item;
        
        private void fixup_Read1_getSubAwareStatusResponse(object objFixup) {
            System.Xml.Serialization.XmlSerializationReader.Fixup fixup = ((System.Xml.Serialization.XmlSerializationReader.Fixup)(objFixup));
            object[] fixupArray = ((object[])(fixup.Source));
            string[] ids = fixup.Ids;
            if ((ids[0] != null)) {
                fixupArray[0] = this.GetTarget(ids[0]);
            }
        }
        
        private void fixup_Read3_getElearningCoursesResponse(object objFixup) {
            System.Xml.Serialization.XmlSerializationReader.Fixup fixup = ((System.Xml.Serialization.XmlSerializationReader.Fixup)(objFixup));
            object[] fixupArray = ((object[])(fixup.Source));
            string[] ids = fixup.Ids;
            if ((ids[0] != null)) {
                fixupArray[0] = this.GetTarget(ids[0]);
            }
        }

        protected override void InitCallbacks() {
        }
        
        protected override void InitIDs() {
            this.id3_string = base.Reader.NameTable.Add("string");
            this.id1_result = base.Reader.NameTable.Add("result");
            this.id2_Item = base.Reader.NameTable.Add("");
            this.id4_Item = base.Reader.NameTable.Add("http://www.w3.org/2001/XMLSchema");
        }
        
        public object[] Read1_getSubAwareStatusResponse() {
            this.Reader.MoveToContent();
            object[] p = new object[1];
            this.Reader.MoveToContent();
            int whileIterations1 = 0;
            int readerCount1 = base.ReaderCount;
            while ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                string root = this.Reader.GetAttribute("root", "http://schemas.xmlsoap.org/soap/encoding/");
                if (((root == null) 
                            || System.Xml.XmlConvert.ToBoolean(root))) {
                    break;
                }
                this.ReadReferencedElement();
                this.Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            bool isEmptyElement1 = this.Reader.IsEmptyElement;
            this.Reader.ReadStartElement();
            System.Xml.Serialization.XmlSerializationReader.Fixup fixup = new System.Xml.Serialization.XmlSerializationReader.Fixup(p, new System.Xml.Serialization.XmlSerializationFixupCallback(this.fixup_Read1_getSubAwareStatusResponse), 1);
            this.AddFixup(fixup);
            base.IsReturnValue = true;
            bool[] paramsRead = new bool[1];
            this.Reader.MoveToContent();
            int whileIterations2 = 0;
            int readerCount2 = base.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((paramsRead[0] == false) 
                                && (base.IsReturnValue
                                || ((this.Reader.LocalName == this.id1_result) 
                                && (this.Reader.NamespaceURI == this.id2_Item))))) {
                        object refObj1 = this.ReadReferencingElement(this.id3_string, this.id4_Item, out fixup.Ids[0]);
                        try {
                            p[0] = ((string)(refObj1));
                        }
                        catch (System.InvalidCastException) {
                            throw this.CreateInvalidCastException(typeof(string), refObj1, null);
                        }
                        this.Referenced(p[0]);
                        base.IsReturnValue = false;
                        paramsRead[0] = true;
                    }
                    else {
                        this.UnknownNode(((object)(p)));
                    }
                }
                else {
                    this.UnknownNode(((object)(p)));
                }
                this.Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations2, ref readerCount2);
            }
            if ((isEmptyElement1 == false)) {
                this.ReadEndElement();
            }
            this.ReadReferencedElements();
            return p;
        }
        
        public object[] Read2_Item() {
            this.Reader.MoveToContent();
            object[] p = new object[0];
            System.Collections.ArrayList state1 = new System.Collections.ArrayList();
            System.Collections.ArrayList state2 = new System.Collections.ArrayList();
            this.Reader.MoveToContent();
            int whileIterations1 = 0;
            int readerCount1 = base.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    string root = this.Reader.GetAttribute("root", "http://schemas.xmlsoap.org/soap/encoding/");
                    if ((root == "0")) {
                        string id = this.Reader.GetAttribute("id", null);
                        if ((id != null)) {
                            this.ReadReferencedElement();
                            continue;
                        }
                        this.UnknownNode(((object)(p)));
                        continue;
                    }
                    string dummy = null;
                    object refObj = this.ReadReferencingElement(null, null, true, out dummy);
                    if ((dummy != null)) {
                        state1.Add(dummy);
                        state2.Add(false);
                    }
                    else {
                        if ((refObj != null)) {
                            state1.Add(refObj);
                            state2.Add(true);
                        }
                    }
                }
                else {
                    this.UnknownNode(((object)(p)));
                }
                this.Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            int index4 = 0;
            foreach (object item in state1) {
                bool refElem = ((bool)(state2[index4++]));
                object target = (refElem ? item : this.GetTarget(((string)(item))));
                if ((target != null)) {
                    target.GetType();
                }
            }
            this.ReadReferencedElements();
            return p;
        }
        
        public object[] Read3_getElearningCoursesResponse() {
            this.Reader.MoveToContent();
            object[] p = new object[1];
            this.Reader.MoveToContent();
            int whileIterations1 = 0;
            int readerCount1 = base.ReaderCount;
            while ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                string root = this.Reader.GetAttribute("root", "http://schemas.xmlsoap.org/soap/encoding/");
                if (((root == null) 
                            || System.Xml.XmlConvert.ToBoolean(root))) {
                    break;
                }
                this.ReadReferencedElement();
                this.Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            bool isEmptyElement1 = this.Reader.IsEmptyElement;
            this.Reader.ReadStartElement();
            System.Xml.Serialization.XmlSerializationReader.Fixup fixup = new System.Xml.Serialization.XmlSerializationReader.Fixup(p, new System.Xml.Serialization.XmlSerializationFixupCallback(this.fixup_Read3_getElearningCoursesResponse), 1);
            this.AddFixup(fixup);
            base.IsReturnValue = true;
            bool[] paramsRead = new bool[1];
            this.Reader.MoveToContent();
            int whileIterations2 = 0;
            int readerCount2 = base.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((paramsRead[0] == false) 
                                && (base.IsReturnValue
                                || ((this.Reader.LocalName == this.id1_result) 
                                && (this.Reader.NamespaceURI == this.id2_Item))))) {
                        object refObj1 = this.ReadReferencingElement(this.id3_string, this.id4_Item, out fixup.Ids[0]);
                        try {
                            p[0] = ((string)(refObj1));
                        }
                        catch (System.InvalidCastException) {
                            throw this.CreateInvalidCastException(typeof(string), refObj1, null);
                        }
                        this.Referenced(p[0]);
                        base.IsReturnValue = false;
                        paramsRead[0] = true;
                    }
                    else {
                        this.UnknownNode(((object)(p)));
                    }
                }
                else {
                    this.UnknownNode(((object)(p)));
                }
                this.Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations2, ref readerCount2);
            }
            if ((isEmptyElement1 == false)) {
                this.ReadEndElement();
            }
            this.ReadReferencedElements();
            return p;
        }
        
        public object[] Read4_Item() {
            this.Reader.MoveToContent();
            object[] p = new object[0];
            System.Collections.ArrayList state1 = new System.Collections.ArrayList();
            System.Collections.ArrayList state2 = new System.Collections.ArrayList();
            this.Reader.MoveToContent();
            int whileIterations1 = 0;
            int readerCount1 = base.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    string root = this.Reader.GetAttribute("root", "http://schemas.xmlsoap.org/soap/encoding/");
                    if ((root == "0")) {
                        string id = this.Reader.GetAttribute("id", null);
                        if ((id != null)) {
                            this.ReadReferencedElement();
                            continue;
                        }
                        this.UnknownNode(((object)(p)));
                        continue;
                    }
                    string dummy = null;
                    object refObj = this.ReadReferencingElement(null, null, true, out dummy);
                    if ((dummy != null)) {
                        state1.Add(dummy);
                        state2.Add(false);
                    }
                    else {
                        if ((refObj != null)) {
                            state1.Add(refObj);
                            state2.Add(true);
                        }
                    }
                }
                else {
                    this.UnknownNode(((object)(p)));
                }
                this.Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            int index4 = 0;
            foreach (object item in state1) {
                bool refElem = ((bool)(state2[index4++]));
                object target = (refElem ? item : this.GetTarget(((string)(item))));
                if ((target != null)) {
                    target.GetType();
                }
            }
            this.ReadReferencedElements();
            return p;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "2.0.50727.9151")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal class XmlSerializationWriterSubAwareService : System.Xml.Serialization.XmlSerializationWriter {
        
        protected override void InitCallbacks() {
        }
        
        public void Write1_getSubAwareStatus(object[] p) {
            this.WriteStartDocument();
            int pLength1 = p.Length;
            this.WriteStartElement("getSubAwareStatus", "http://pointa.autodesk.com/SubAwareService", null, true);
            if ((pLength1 > 0)) {
                this.WriteElementString("string", "", ((string)(p[0])), new System.Xml.XmlQualifiedName("string", "http://www.w3.org/2001/XMLSchema"));
            }
            this.WriteEndElement();
            this.WriteReferencedElements();
        }
        
        public void Write2_getSubAwareStatusInHeaders(object[] p) {
            this.WriteStartDocument();
            int pLength1 = p.Length;
            if ((pLength1 > 0)) {
                for (int ip1 = 0; (ip1 < pLength1); ip1 = (ip1 + 1)) {
                    if ((p[ip1] != null)) {
                        this.WritePotentiallyReferencingElement(null, null, p[ip1], p[ip1].GetType(), true, false);
                    }
                }
            }
            this.WriteReferencedElements();
        }
        
        public void Write3_getElearningCourses(object[] p) {
            this.WriteStartDocument();
            int pLength1 = p.Length;
            this.WriteStartElement("getElearningCourses", "http://pointa.autodesk.com/SubAwareService", null, true);
            if ((pLength1 > 0)) {
                this.WriteElementString("string", "", ((string)(p[0])), new System.Xml.XmlQualifiedName("string", "http://www.w3.org/2001/XMLSchema"));
            }
            this.WriteEndElement();
            this.WriteReferencedElements();
        }
        
        public void Write4_getElearningCoursesInHeaders(object[] p) {
            this.WriteStartDocument();
            int pLength1 = p.Length;
            if ((pLength1 > 0)) {
                for (int ip1 = 0; (ip1 < pLength1); ip1 = (ip1 + 1)) {
                    if ((p[ip1] != null)) {
                        this.WritePotentiallyReferencingElement(null, null, p[ip1], p[ip1].GetType(), true, false);
                    }
                }
            }
            this.WriteReferencedElements();
        }
    }
}
