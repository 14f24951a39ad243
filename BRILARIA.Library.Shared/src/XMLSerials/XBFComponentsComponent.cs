namespace BRILARIA.Library.Shared.XMLSerials {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class XBFComponentsComponent {
        
        private string nameField;
        
        private string friendlyNameField;
        
        private string productLineField;
        
        private string lastUpdatedField;
        
        private string publicReleaseField;
        
        private string classificationField;
        
        private string authorField;
        
        private string versionField;
        
        private string lastAcceptableVersionField;
        
        private string blockBeforeVersionField;
        
        private string descriptionField;
        
        private string integrationLevelField;
        
        private System.Nullable<int> loginRequiredField;
        
        private System.Nullable<int> eCATLevelField;
        
        private string uRLField;
        
        private string installedField;
        
        private string previousInstallExeField;
        
        private string installExeField;
        
        private string progIdField;
        
        private string categoryField;
        
        private string loadOnStartUpField;
        
        private string showInListField;
        
        private string pdsgField;
        
        private System.Nullable<int> obsoleteField;
        
        private string upgradePDSGField;
        
        private string supportUnselectedTagsField;
        
        private string cfgIDField;
        
        private string distributorNumberField;
        
        private string patchExeField;
        
        private string appPathField;
        
        private string supportMultiAutoSelectField;
        
        private string startDirField;
        
        private string commandField;
        
        private int autoUpdateField;
        
        private XBFComponentsComponentEquipmentTypesID[] equipmentTypesField;
        
        private XBFComponentsExesExe[] exesField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string FriendlyName {
            get {
                return this.friendlyNameField;
            }
            set {
                this.friendlyNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ProductLine {
            get {
                return this.productLineField;
            }
            set {
                this.productLineField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LastUpdated {
            get {
                return this.lastUpdatedField;
            }
            set {
                this.lastUpdatedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PublicRelease {
            get {
                return this.publicReleaseField;
            }
            set {
                this.publicReleaseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Classification {
            get {
                return this.classificationField;
            }
            set {
                this.classificationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Author {
            get {
                return this.authorField;
            }
            set {
                this.authorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LastAcceptableVersion {
            get {
                return this.lastAcceptableVersionField;
            }
            set {
                this.lastAcceptableVersionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BlockBeforeVersion {
            get {
                return this.blockBeforeVersionField;
            }
            set {
                this.blockBeforeVersionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string IntegrationLevel {
            get {
                return this.integrationLevelField;
            }
            set {
                this.integrationLevelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, ElementName="LoginReq")]
        public System.Nullable<int> LoginRequired {
            get {
                return this.loginRequiredField;
            }
            set {
                this.loginRequiredField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Nullable<int> ECATLevel {
            get {
                return this.eCATLevelField;
            }
            set {
                this.eCATLevelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string URL {
            get {
                return this.uRLField;
            }
            set {
                this.uRLField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Installed {
            get {
                return this.installedField;
            }
            set {
                this.installedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PreviousInstallExe {
            get {
                return this.previousInstallExeField;
            }
            set {
                this.previousInstallExeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string InstallExe {
            get {
                return this.installExeField;
            }
            set {
                this.installExeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ProgId {
            get {
                return this.progIdField;
            }
            set {
                this.progIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Category {
            get {
                return this.categoryField;
            }
            set {
                this.categoryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LoadOnStartUp {
            get {
                return this.loadOnStartUpField;
            }
            set {
                this.loadOnStartUpField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ShowInList {
            get {
                return this.showInListField;
            }
            set {
                this.showInListField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Pdsg {
            get {
                return this.pdsgField;
            }
            set {
                this.pdsgField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Nullable<int> Obsolete {
            get {
                return this.obsoleteField;
            }
            set {
                this.obsoleteField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string UpgradePDSG {
            get {
                return this.upgradePDSGField;
            }
            set {
                this.upgradePDSGField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SupportUnselectedTags {
            get {
                return this.supportUnselectedTagsField;
            }
            set {
                this.supportUnselectedTagsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CfgID {
            get {
                return this.cfgIDField;
            }
            set {
                this.cfgIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DistributorNumber {
            get {
                return this.distributorNumberField;
            }
            set {
                this.distributorNumberField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PatchExe {
            get {
                return this.patchExeField;
            }
            set {
                this.patchExeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string AppPath {
            get {
                return this.appPathField;
            }
            set {
                this.appPathField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SupportMultiAutoSelect {
            get {
                return this.supportMultiAutoSelectField;
            }
            set {
                this.supportMultiAutoSelectField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string StartDir {
            get {
                return this.startDirField;
            }
            set {
                this.startDirField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Command {
            get {
                return this.commandField;
            }
            set {
                this.commandField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int AutoUpdate {
            get {
                return this.autoUpdateField;
            }
            set {
                this.autoUpdateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("ID", typeof(XBFComponentsComponentEquipmentTypesID), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XBFComponentsComponentEquipmentTypesID[] EquipmentTypes {
            get {
                return this.equipmentTypesField;
            }
            set {
                this.equipmentTypesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Exe", typeof(XBFComponentsExesExe), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, ElementName="Exes")]
        public XBFComponentsExesExe[] EXEs {
            get {
                return this.exesField;
            }
            set {
                this.exesField = value;
            }
        }
        
        /// <summary>
        ///This method overrides the ToString object method
        ///<example>PDSG - Component Name</example>
        /// </summary>
        public override string ToString() {
            return pdsgField + " - " + this.Name;
        }        
    }
}
