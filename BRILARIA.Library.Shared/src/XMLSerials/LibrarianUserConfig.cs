namespace BRILARIA.Library.Shared.XMLSerials {
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// The user's librarian settings and the state of each tool, shared with the controller.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class LibrarianUserConfig {

        public LibrarianUserConfig() {
            Tools = new LibrarianUserConfigTool[0];
            ToolsNotInstalled = new LibrarianUserConfigToolNotInstalled[0];
        }

        /// <remarks/>
        public bool DebugMode { get; set; }

        /// <summary>
        /// Stops every check and download.
        /// </summary>
        public bool DisableAll { get; set; }

        /// <remarks/>
        public bool HasHVACLogin { get; set; }

        /// <remarks/>
        public string LibrarianStatus { get; set; }

        /// <remarks/>
        public DateTime LastCheck { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Tool", typeof(LibrarianUserConfigTool), IsNullable=false)]
        public LibrarianUserConfigTool[] Tools { get; set; }

        /// <summary>
        /// Tools whose downloads the user does not want offered for install.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Tool", typeof(LibrarianUserConfigToolNotInstalled), IsNullable=false)]
        public LibrarianUserConfigToolNotInstalled[] ToolsNotInstalled { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class LibrarianUserConfigTool {

        /// <summary>
        /// The tool's PDSG.
        /// </summary>
        public string ID { get; set; }

        /// <remarks/>
        public bool UpdateSelf { get; set; }

        /// <remarks/>
        public ComponentStatus Status { get; set; }

        /// <summary>
        /// The download that waits for this tool, if any.
        /// </summary>
        public CompletedFile CompleteFile { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class LibrarianUserConfigToolNotInstalled {

        /// <summary>
        /// The tool's PDSG.
        /// </summary>
        public string ID { get; set; }
    }
}
