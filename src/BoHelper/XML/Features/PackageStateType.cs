namespace DTMSetup.BoHelper.XML.Features
{
    using System;

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "4.8.3928.0" )]
    [System.Xml.Serialization.XmlTypeAttribute( Namespace = "http://schemas.zenbefen.biz/setup-tooling/types" )]
    public enum PackageStateType
    {

        /// <remarks/>
        notavailable,

        /// <remarks/>
        available,

        /// <remarks/>
        deployed,

        /// <remarks/>
        activated,
    }
}
