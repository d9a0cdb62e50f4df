using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace DTMSetup.BoHelper.XML.Properties
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.zenbefen.biz/setup-tooling/containerproperties")]
    [XmlRootAttribute(Namespace = "http://schemas.zenbefen.biz/setup-tooling/containerproperties", IsNullable = false)]
    public partial class ContainerProperties
    {

        private PropertyType[] propertiesField;

        /// <remarks/>
        [XmlArrayItemAttribute("Property", IsNullable = false)]
        public PropertyType[] Properties
        {
            get
            {
                return this.propertiesField;
            }
            set
            {
                this.propertiesField = value;
            }
        }
    }
}
