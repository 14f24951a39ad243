using System;
using System.Runtime.InteropServices;
using BRILARIA.Library.General;
using System.Xml.Serialization;

namespace BRILARIA.Librarian
{
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("BRILARIA.Librarian.LibrarianFileRequest")]
    [Guid("225ffc36-5957-48f3-993f-ee205edf5243")]
    public class LibrarianFileRequest: ILibrarianFileRequest
    {
        private string sourceField;

        private string destinationField;

        private string modelField;

        private string brandField;

        private string voltageField;

        private string frequencyField;

        private string sizeField;

        private string controllerTypeField;

        private string fileTypeField;

        private bool requiresLoginField;

        private string shellExecuteField;

        private string previousVersionField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Source {
            get {
                return this.sourceField;
            }
            set {
                this.sourceField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Destination {
            get {
                return this.destinationField;
            }
            set {
                this.destinationField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Model {
            get {
                return this.modelField;
            }
            set {
                this.modelField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Brand {
            get {
                return this.brandField;
            }
            set {
                this.brandField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Voltage {
            get {
                return this.voltageField;
            }
            set {
                this.voltageField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Frequency {
            get {
                return this.frequencyField;
            }
            set {
                this.frequencyField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Size {
            get {
                return this.sizeField;
            }
            set {
                this.sizeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ControllerType {
            get {
                return this.controllerTypeField;
            }
            set {
                this.controllerTypeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string FileType {
            get {
                return this.fileTypeField;
            }
            set {
                this.fileTypeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool RequiresLogin {
            get {
                return this.requiresLoginField;
            }
            set {
                this.requiresLoginField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ShellExecute {
            get {
                return this.shellExecuteField;
            }
            set {
                this.shellExecuteField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PreviousVersion {
            get {
                return this.previousVersionField;
            }
            set {
                this.previousVersionField = value;
            }
        }

        internal LibrarianFileRequest Clone()
        {
            //create new Request object and clone members such as Model, Brand, Filetype
            LibrarianFileRequest Request = new LibrarianFileRequest
            {
                Source = this.sourceField,
                Destination = this.destinationField,
                Model = this.modelField,
                Brand = this.brandField,
                Voltage = this.voltageField,
                Frequency = this.frequencyField,
                Size = this.sizeField,
                ControllerType = this.controllerTypeField,
                FileType = this.fileTypeField,
                RequiresLogin = this.requiresLoginField,
                ShellExecute = this.shellExecuteField,
                PreviousVersion = this.previousVersionField
            };

            return Request;
        }
    }
}
