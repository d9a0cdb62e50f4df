using System.Diagnostics.CodeAnalysis;

namespace DTMSetup.BoHelper.XML.Status
{

    /// <remarks/>
    [SuppressMessage( "Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes" )]
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "4.8.3928.0" )]
    [System.Xml.Serialization.XmlTypeAttribute( Namespace = "http://schemas.zenbefen.biz/setup-tooling/types" )]
    public enum StatusType
    {

        /// <remarks/>
        Success,

        /// <remarks/>
        Warning,

        /// <remarks/>
        Error,

        /// <remarks/>
        FatalError,
    }
}
