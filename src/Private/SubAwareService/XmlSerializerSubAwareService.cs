#pragma warning disable 1591

namespace Autodesk.Private.SubAwareService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "2.0.50727.9151")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal abstract class XmlSerializerSubAwareService : System.Xml.Serialization.XmlSerializer {
        
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader() {
            return new XmlSerializationReaderSubAwareService();
        }
        
        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter() {
            return new XmlSerializationWriterSubAwareService();
        }
    }
}

#pragma warning restore 1591
