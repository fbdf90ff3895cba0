#pragma warning disable 1591

namespace Autodesk.Private.WebSearchService {
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Xml;
    
    
    [GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    internal sealed class ArrayOfObjectSerializer1 : XmlSerializer1 {
        
        [DebuggerStepThroughAttribute()]
        public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader) {
            return xmlReader.IsStartElement("searchContentResponse", @"http://www.vendor.example/product/search/1");
        }
        
        [DebuggerStepThroughAttribute()]
        protected override System.Object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            return ((XmlSerializationReaderSearchService)reader).Read8_searchContentResponse();
        }
    }
    
    [GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    internal sealed class ArrayOfObjectSerializer2 : XmlSerializer1 {
        
        [DebuggerStepThroughAttribute()]
        public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader) {
            return xmlReader.IsStartElement("searchContentInHeaders", @"http://www.vendor.example/product/search/1");
        }
        
        [DebuggerStepThroughAttribute()]
        protected override void Serialize(System.Object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterSearchService)writer).Write9_searchContentInHeaders(((System.Object[])(objectToSerialize)));
        }
    }
    
    [GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    internal sealed class ArrayOfObjectSerializer3 : XmlSerializer1 {
        
        [DebuggerStepThroughAttribute()]
        public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader) {
            return xmlReader.IsStartElement("searchContentResponseOutHeaders", @"http://www.vendor.example/product/search/1");
        }
        
        [DebuggerStepThroughAttribute()]
        protected override System.Object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            return ((XmlSerializationReaderSearchService)reader).Read9_Item();
        }
    }
}

#pragma warning restore 1591
