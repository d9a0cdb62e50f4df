using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace DTMSetup.BoHelper.XML.Status
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.zenbefen.biz/setup-tooling/setupstatus")]
    [XmlRootAttribute(Namespace = "http://schemas.zenbefen.biz/setup-tooling/setupstatus", IsNullable = false)]
    public partial class SetupStatus
    {

        private uint statusCodeField;

        private StatusType classificationField;

        private string messageField;

        private BaseExceptionType innerExceptionField;

        private PropertyType[] messageParametersField;

        private string stackTraceField;

        /// <remarks/>
        public uint StatusCode
        {
            get
            {
                return this.statusCodeField;
            }
            set
            {
                this.statusCodeField = value;
            }
        }

        /// <remarks/>
        public StatusType Classification
        {
            get
            {
                return this.classificationField;
            }
            set
            {
                this.classificationField = value;
            }
        }

        /// <remarks/>
        public string Message
        {
            get
            {
                return this.messageField;
            }
            set
            {
                this.messageField = value;
            }
        }

        /// <remarks/>
        public BaseExceptionType InnerException
        {
            get
            {
                return this.innerExceptionField;
            }
            set
            {
                this.innerExceptionField = value;
            }
        }

        /// <remarks/>
        [XmlArrayItemAttribute("Parameter", IsNullable = false)]
        public PropertyType[] MessageParameters
        {
            get
            {
                return this.messageParametersField;
            }
            set
            {
                this.messageParametersField = value;
            }
        }

        /// <remarks/>
        public string StackTrace
        {
            get
            {
                return this.stackTraceField;
            }
            set
            {
                this.stackTraceField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://schemas.zenbefen.biz/setup-tooling/types")]
    public partial class BaseExceptionType
    {

        private string messageField;

        private BaseExceptionType innerExceptionField;

        private object messageCodeField;

        private PropertyType[] messageParametersField;

        /// <remarks/>
        public string Message
        {
            get
            {
                return this.messageField;
            }
            set
            {
                this.messageField = value;
            }
        }

        /// <remarks/>
        public BaseExceptionType InnerException
        {
            get
            {
                return this.innerExceptionField;
            }
            set
            {
                this.innerExceptionField = value;
            }
        }

        /// <remarks/>
        public object MessageCode
        {
            get
            {
                return this.messageCodeField;
            }
            set
            {
                this.messageCodeField = value;
            }
        }

        /// <remarks/>
        [XmlArrayItemAttribute("Parameter", IsNullable = false)]
        public PropertyType[] MessageParameters
        {
            get
            {
                return this.messageParametersField;
            }
            set
            {
                this.messageParametersField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://schemas.zenbefen.biz/setup-tooling/types")]
    public partial class ChangeRegistryValueType
    {

        private RegistryValueActionType actionField;

        private RegistryType registryKeyField;

        private string nameField;

        private RegistryValueType typeField;

        private bool typeFieldSpecified;

        private string valueField;

        /// <remarks/>
        public RegistryValueActionType Action
        {
            get
            {
                return this.actionField;
            }
            set
            {
                this.actionField = value;
            }
        }

        /// <remarks/>
        public RegistryType RegistryKey
        {
            get
            {
                return this.registryKeyField;
            }
            set
            {
                this.registryKeyField = value;
            }
        }

        /// <remarks/>
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        public RegistryValueType Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool TypeSpecified
        {
            get
            {
                return this.typeFieldSpecified;
            }
            set
            {
                this.typeFieldSpecified = value;
            }
        }

        /// <remarks/>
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
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://schemas.zenbefen.biz/setup-tooling/types")]
    public partial class RegistryType
    {

        private RegistryRootType rootField;

        private string keyField;

        private string identifierField;

        /// <remarks/>
        public RegistryRootType Root
        {
            get
            {
                return this.rootField;
            }
            set
            {
                this.rootField = value;
            }
        }

        /// <remarks/>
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

        /// <remarks/>
        public string Identifier
        {
            get
            {
                return this.identifierField;
            }
            set
            {
                this.identifierField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://schemas.zenbefen.biz/setup-tooling/types")]
    public partial class ChangeRegistryKeyType
    {

        private RegistryKeyActionType actionField;

        private RegistryType registryKeyField;

        /// <remarks/>
        public RegistryKeyActionType Action
        {
            get
            {
                return this.actionField;
            }
            set
            {
                this.actionField = value;
            }
        }

        /// <remarks/>
        public RegistryType RegistryKey
        {
            get
            {
                return this.registryKeyField;
            }
            set
            {
                this.registryKeyField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://schemas.zenbefen.biz/setup-tooling/types")]
    public partial class ContentItemType
    {

        private string nameField;

        private string uRIField;

        private string checksumField;

        /// <remarks/>
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute(DataType = "anyURI")]
        public string URI
        {
            get
            {
                return this.uRIField;
            }
            set
            {
                this.uRIField = value;
            }
        }

        /// <remarks/>
        public string Checksum
        {
            get
            {
                return this.checksumField;
            }
            set
            {
                this.checksumField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://schemas.zenbefen.biz/setup-tooling/types")]
    public partial class PackageReferenceType
    {

        private string identifierField;

        private VersionType versionField;

        private string checksumField;

        /// <remarks/>
        public string Identifier
        {
            get
            {
                return this.identifierField;
            }
            set
            {
                this.identifierField = value;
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
        public string Checksum
        {
            get
            {
                return this.checksumField;
            }
            set
            {
                this.checksumField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://schemas.zenbefen.biz/setup-tooling/types")]
    public partial class VersionType
    {

        private int majorField;

        private int minorField;

        private int buildField;

        private int revisionField;

        /// <remarks/>
        public int Major
        {
            get
            {
                return this.majorField;
            }
            set
            {
                this.majorField = value;
            }
        }

        /// <remarks/>
        public int Minor
        {
            get
            {
                return this.minorField;
            }
            set
            {
                this.minorField = value;
            }
        }

        /// <remarks/>
        public int Build
        {
            get
            {
                return this.buildField;
            }
            set
            {
                this.buildField = value;
            }
        }

        /// <remarks/>
        public int Revision
        {
            get
            {
                return this.revisionField;
            }
            set
            {
                this.revisionField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://schemas.zenbefen.biz/setup-tooling/types")]
    public partial class ContainerIdentificationType
    {

        private string containerIdentifierField;

        private VersionType containerVersionField;

        private string containerChecksumField;

        /// <remarks/>
        public string ContainerIdentifier
        {
            get
            {
                return this.containerIdentifierField;
            }
            set
            {
                this.containerIdentifierField = value;
            }
        }

        /// <remarks/>
        public VersionType ContainerVersion
        {
            get
            {
                return this.containerVersionField;
            }
            set
            {
                this.containerVersionField = value;
            }
        }

        /// <remarks/>
        public string ContainerChecksum
        {
            get
            {
                return this.containerChecksumField;
            }
            set
            {
                this.containerChecksumField = value;
            }
        }
    }
}
