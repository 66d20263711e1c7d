using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

// Dieser Quellcode wurde automatisch generiert von xsd, Version=4.7.2558.0.

namespace Garlario.MAP.Services.DataStore
{
    [GeneratedCodeAttribute("xsd", "4.7.2558.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.garlario.net/MAP/DataStore/Header.xsd")]
    [XmlRootAttribute(IsNullable = false, Namespace = "http://schemas.garlario.net/MAP/DataStore/Header.xsd")]
    public class Header
    {

        private MetadataEntry[] metadataField;

        [XmlElementAttribute("Metadata")]
        public MetadataEntry[] Metadata
        {
            get
            {
                return this.metadataField;
            }
            set
            {
                this.metadataField = value;
            }
        }
    }

    [GeneratedCodeAttribute("xsd", "4.7.2558.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://schemas.garlario.net/MAP/DataStore/Header.xsd")]
    public class MetadataEntry
    {

        private string valueField;

        private string keyField;

        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        [XmlAttributeAttribute()]
        public string Key
        {
            get
            {
                return this.keyField;
            }
            set
            {
                this.keyField = value;
            }
        }
    }
}
