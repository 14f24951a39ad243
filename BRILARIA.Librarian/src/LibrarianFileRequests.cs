using System;
using System.Runtime.InteropServices;
using BRILARIA.Library.General;
using System.Linq;
using System.Xml.Serialization;

namespace BRILARIA.Librarian
{
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("BRILARIA.Librarian.LibrarianFileRequests")]
    [Guid("e837e0f6-8162-43da-91cf-2d6a41e03287")]
    public class LibrarianFileRequests: ILibrarianFileRequests
    {
        private string builderField;

        private LibrarianFileRequest[] librarianFileRequestField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Builder {
            get {
                return this.builderField;
            }
            set {
                this.builderField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("LibrarianFileRequest", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public LibrarianFileRequest[] LibrarianFileRequest {
            get {
                return this.librarianFileRequestField;
            }
            set {
                this.librarianFileRequestField = value;
            }
        }

        public void AddRequest(LibrarianFileRequest NewRequest)
        {
            if (LibrarianFileRequest == null) LibrarianFileRequest = new LibrarianFileRequest[] {}; 

            var temparray = LibrarianFileRequest.ToList();
            temparray.Add(NewRequest);

            LibrarianFileRequest = temparray.ToArray();
        }

    }
}
