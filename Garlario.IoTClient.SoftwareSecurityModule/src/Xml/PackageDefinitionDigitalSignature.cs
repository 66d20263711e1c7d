namespace Garlario.IoTClient.SoftwareSecurityModule.Xml
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    [Serializable]
    [GeneratedCode("xsd", "4.7.3081.0")]
    [XmlType(Namespace = "http://schemas.garlario.net/productconfiguration/v1/ProductConfigurationSheet.xsd")]
    [XmlRoot(ElementName = "ProductConfiguration", Namespace = "http://schemas.garlario.net/productconfiguration/v1/ProductConfigurationSheet.xsd",
        IsNullable = false)]
    public class PackageDefinitionDigitalSignature : IDigitalSignature
    {
        public Product Product { get; set; }

        [XmlArrayItem(IsNullable = false)]
        public Component[] Components { get; set; }

        [XmlArrayItem("Assembly", IsNullable = false)]
        public ProductConfigurationAssembly[] Contracts { get; set; }

        [XmlArrayItem("Product", IsNullable = false)]
        public ComplimentaryProduct[] ComplimentaryProducts { get; set; }

        public string Signature { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Version { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.7.3081.0")]
    [XmlType(Namespace = "http://schemas.garlario.net/productconfiguration/v1/ProductConfigurationSheet.xsd")]
    public class Product
    {
        [XmlArrayItem(IsNullable = false)]
        public Assembly[] Assemblies { get; set; }

        [XmlArrayItem(IsNullable = false)]
        public Configuration[] Configurations { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public string InstallerID { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.7.3081.0")]
    [XmlType(Namespace = "http://schemas.garlario.net/productconfiguration/v1/ProductConfigurationSheet.xsd")]
    public class Assembly
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public string Hash { get; set; }

        [XmlAttribute]
        public bool CoreApplication { get; set; }

        [XmlIgnore]
        public bool CoreApplicationSpecified { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.7.3081.0")]
    [XmlType(Namespace = "http://schemas.garlario.net/productconfiguration/v1/ProductConfigurationSheet.xsd")]
    public class ComplimentaryProduct
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public string Reference { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.7.3081.0")]
    [XmlType(Namespace = "http://schemas.garlario.net/productconfiguration/v1/ProductConfigurationSheet.xsd")]
    public class Component
    {
        [XmlArrayItem(IsNullable = false)]
        public Assembly[] Assemblies { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Version { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.7.3081.0")]
    [XmlType(Namespace = "http://schemas.garlario.net/productconfiguration/v1/ProductConfigurationSheet.xsd")]
    public class Configuration
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Type { get; set; }

        [XmlAttribute]
        public string Hash { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.7.3081.0")]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.garlario.net/productconfiguration/v1/ProductConfigurationSheet.xsd")]
    public class ProductConfigurationAssembly : Assembly
    {
    }
}
