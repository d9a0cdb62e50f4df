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
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.zenbefen.biz/setup-tooling/featurelist")]
    [XmlRootAttribute(Namespace = "http://schemas.zenbefen.biz/setup-tooling/featurelist", IsNullable = false)]
    public partial class FeatureList
    {

        private FeatureListFeature[] featureField;

        private FeatureListSummary summaryField;

        /// <remarks/>
        [XmlElementAttribute("Feature")]
        public FeatureListFeature[] Feature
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
        public FeatureListSummary Summary
        {
            get
            {
                return this.summaryField;
            }
            set
            {
                this.summaryField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.zenbefen.biz/setup-tooling/featurelist")]
    public partial class FeatureListFeature
    {

        private string nameField;

        private PackagePropertiesType[] featureItemField;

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
        [XmlElementAttribute("FeatureItem")]
        public PackagePropertiesType[] FeatureItem
        {
            get
            {
                return this.featureItemField;
            }
            set
            {
                this.featureItemField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.zenbefen.biz/setup-tooling/featurelist")]
    public partial class FeatureListSummary
    {

        private long totalDiskSpaceField;

        private uint numberOfPackagesToRemoveField;

        /// <remarks/>
        public long TotalDiskSpace
        {
            get
            {
                return this.totalDiskSpaceField;
            }
            set
            {
                this.totalDiskSpaceField = value;
            }
        }

        /// <remarks/>
        public uint NumberOfPackagesToRemove
        {
            get
            {
                return this.numberOfPackagesToRemoveField;
            }
            set
            {
                this.numberOfPackagesToRemoveField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://schemas.zenbefen.biz/setup-tooling/types")]
    public partial class PackagePropertiesType
    {

        private VersionType versionField;

        private PackageStateType stateField;

        private PackageStateType newStateField;

        private bool newStateFieldSpecified;

        private long packedSizeField;

        private long deployedSizeField;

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

        /// <remarks/>
        public PackageStateType NewState
        {
            get
            {
                return this.newStateField;
            }
            set
            {
                this.newStateField = value;
            }
        }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool NewStateSpecified
        {
            get
            {
                return this.newStateFieldSpecified;
            }
            set
            {
                this.newStateFieldSpecified = value;
            }
        }

        /// <remarks/>
        public long PackedSize
        {
            get
            {
                return this.packedSizeField;
            }
            set
            {
                this.packedSizeField = value;
            }
        }

        /// <remarks/>
        public long DeployedSize
        {
            get
            {
                return this.deployedSizeField;
            }
            set
            {
                this.deployedSizeField = value;
            }
        }
    }
}
