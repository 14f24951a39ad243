namespace BRILARIA.Librarian.XMLSerials {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using BRILARIA.Library.General;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class LibraryFileInfo {
        
        private LibraryFilesLibraryFileInfoModel[] modelField;
        
        private string nameField;

        private string dateField;

        private string titleField;

        private string descriptionField;

        private string brandField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("model", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public LibraryFilesLibraryFileInfoModel[] Model {
            get {
                return this.modelField;
            }
            set {
                this.modelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string FileName {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute("date")]
        public string Date {
            get {
                return this.dateField;
            }
            set {
                this.dateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute("title")]
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute("description")]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute("brand")]
        public string Brand {
            get {
                return this.brandField;
            }
            set {
                this.brandField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class LibraryFilesLibraryFileInfoModel {
        
        private string idField;

        private Valued[] sizesField;

        private Valued[] voltagesField;

        private Valued[] frequencyField;

        private Valued[] controllerTypeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Size", typeof(Valued), Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Valued[] Sizes {
            get {
                return this.sizesField;
            }
            set {
                this.sizesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Voltage", typeof(Valued), Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Valued[] Voltages {
            get {
                return this.voltagesField;
            }
            set {
                this.voltagesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Frequency", typeof(Valued), Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Valued[] Frequencies {
            get {
                return this.frequencyField;
            }
            set {
                this.frequencyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("ControllerType", typeof(Valued), Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Valued[] ControllerTypes {
            get {
                return this.controllerTypeField;
            }
            set {
                this.controllerTypeField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class LibraryFiles {
        const string wildcard = "*";
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("LibraryFileInfo", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public LibraryFileInfo[] LibraryFileInfo {
            get {
                return this.libraryFileInfoField;
            }
            set {
                this.libraryFileInfoField = value;
            }
        }
        private LibraryFileInfo[] libraryFileInfoField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string filestore {
            get {
                return this.filestoreField;
            }
            set {
                this.filestoreField = value;
            }
        }
        private string filestoreField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Builder {
            get {
                return this.builderField;
            }
            set {
                this.builderField = value;
            }
        }
        private string builderField;

        #region performsrequests

        internal System.Collections.Generic.List<LibrarianFileRequest> GetFilesByRequest(LibrarianFileRequest Request)
        {
            System.Collections.Generic.List<LibrarianFileRequest> ReturnList = new System.Collections.Generic.List<LibrarianFileRequest>();

            this.LibraryFileInfo.Where(x => x.Model.Where(y => SingleCheck(y.ID, Request.Model) && SingleCheck(x.Brand, Request.Brand)).Any(z => ArrayCheck(z.Voltages, Request.Voltage) && ArrayCheck(z.Sizes, Request.Size) && ArrayCheck(z.ControllerTypes, Request.ControllerType)) && FileCheck(x.FileName, Request.Source) && FileCheck(x.FileName, Request.Destination)).ToList().ForEach(x =>
            {
                LibrarianFileRequest Add = Request.Clone();
                Add.Source = x.FileName;
                ReturnList.Add(Add);
            });

            return ReturnList;
        }

        internal System.Collections.Generic.List<LibraryFileInfo> GetInfoByRequest(LibrarianFileRequest[] Request)
        {
            System.Collections.Generic.List<LibraryFileInfo> InformationList = new System.Collections.Generic.List<LibraryFileInfo>();

            Request.ToList().ForEach(a =>
            {
                InformationList.AddRange(this.LibraryFileInfo.Where(x => x.Model.Where(y => SingleCheck(y.ID, a.Model) && SingleCheck(x.Brand, a.Brand)).Any(z => ArrayCheck(z.Voltages, a.Voltage) && ArrayCheck(z.Sizes, a.Size) && ArrayCheck(z.ControllerTypes, a.ControllerType)) && FileCheck(x.FileName, a.Source) && FileCheck(x.FileName, a.Destination)).ToList());
            });

            return InformationList;
        }

        #endregion

        internal static bool FileCheck(string Data, string Argument)
        {
            bool Found = false;

            if (string.IsNullOrEmpty(Argument))
            {
                Found = true;
            }
            else if (string.IsNullOrEmpty(Data) && !string.IsNullOrEmpty(Argument))
            {
                Found = false;
            }
            else if (Data == System.IO.Path.GetFileName(Argument))
            {
                Found = true;
            }

            return Found;
        }

        internal static bool SingleCheck(string Data, string Argument)
        {
            bool Found = false;

            if (string.IsNullOrEmpty(Argument))
            {
                Found = true;
            }
            else if (string.IsNullOrEmpty(Data) && !string.IsNullOrEmpty(Argument))
            {
                Found = false;
            }
            else if (Data.ToUpper() == Argument.ToUpper())
            {
                Found = true;
            }

            return Found;
        }

        internal static bool ArrayCheck(IEnumerable<Valued> Array, string Argument)
        {
            bool Found = false;

            try
            {
                if (string.IsNullOrWhiteSpace(Argument) && Array == null)
                {
                    Found = true;
                }

                else if (string.IsNullOrWhiteSpace(Argument) && Array.Count() == 0)
                {
                    Found = true;
                }

                else if (string.IsNullOrWhiteSpace(Argument))
                {
                    Found = true;
                }

                else if (!string.IsNullOrWhiteSpace(Argument) && Array == null)
                {
                    Found = false;
                }

                else if (!string.IsNullOrWhiteSpace(Argument) && Array.Count() == 0)
                {
                    Found = false;
                }

                else if (Array.Any(x => x.Value.ToUpper() == Argument.ToUpper()))
                {
                    Found = true;
                }
            }
            catch (Exception Exception)
            {
                EventLogging.WriteLog(Exception);
                throw;
            }
            return Found;
        }

        public System.Collections.Generic.Dictionary<string, object> GetModelListWithFiles(string brand = "")
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            var models = this.LibraryFileInfo.Where(p => p.Brand == brand || string.IsNullOrEmpty(brand))
                            .SelectMany(mdl => mdl.Model)
                            .Select(m => m.ID).Distinct();

            foreach (var model in models)
            {
                d.Add(model.ToString(), this.LibraryFileInfo.Where(p => (p.Brand == brand || string.IsNullOrEmpty(brand)) && p.Model.Any(mdl => mdl.ID == model)).Select(p => p.Title));
            }
                
            return d;
        }
    }
}
