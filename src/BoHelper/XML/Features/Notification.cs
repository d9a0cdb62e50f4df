using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using DTMSetup.BoHelper.XML.Status;

namespace DTMSetup.BoHelper.XML.Features
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.zenbefen.biz/setup-tooling/notification")]
    [XmlRootAttribute(Namespace = "http://schemas.zenbefen.biz/setup-tooling/notification", IsNullable = false)]
    public partial class Notification
    {

        private string featureField;

        private VersionType versionField;

        private PackageStateType stateField;

        /// <remarks/>
        public string Feature
        {
            get
            {
                return this.featureField;
            }
            set
            {
                this.featureField = value;
            }
        }

        /// <remarks/>
        public VersionType Version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }

        /// <remarks/>
        public PackageStateType State
        {
            get
            {
                return this.stateField;
            }
            set
            {
                this.stateField = value;
            }
        }
    }
}
