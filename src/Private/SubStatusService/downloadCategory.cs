using System.Xml.Serialization;

namespace Autodesk.Private.SubStatusService
{
    /// <summary>
    /// The downloadCategory type is used to group downloads
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.autodesk.com/autocad/subscription/1")]
    public partial class downloadCategory {
        
        private download[] downloadsField;
        
        private string titleField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("downloads", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public download[] downloads {
            get {
                return this.downloadsField;
            }
            set {
                this.downloadsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
    }
}

#pragma warning restore 1591
