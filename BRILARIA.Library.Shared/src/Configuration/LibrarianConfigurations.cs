namespace BRILARIA.Library.Shared.Configuration {
    using System.Xml.Serialization;

    /// <summary>
    /// The settings file, LibrarianConfigurations.xml, in Paths.ConfigurationDirectory.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class LibrarianConfigurations {

        /// <summary>
        /// The framework's folder under the E20-II root.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string FrameworkPDSG { get; set; }

        /// <summary>
        /// Name/value entries, such as DocumentDomain and DefaultSoftwareRepository.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Setting", typeof(LibrarianConfigurationsSetting), Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public LibrarianConfigurationsSetting[] Library { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class LibrarianConfigurationsSetting {

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value { get; set; }
    }
}
