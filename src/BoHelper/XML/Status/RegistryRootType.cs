namespace DTMSetup.BoHelper.XML.Status {
    using System;

    /// <summary>
    /// The representation of registry root masis which ar supported by the implementation. It is threated as the backed up type of the XML serializer.
    /// </summary>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "4.8.3928.0" )]
    [System.Xml.Serialization.XmlTypeAttribute( Namespace = "http://schemas.zenbefen.biz/setup-tooling/types" )]
    public enum RegistryRootType {
        
        /// <remarks/>
        HKLM,
        
        /// <remarks/>
        HKCR,
        
        /// <remarks/>
        HKCU,
        
        /// <remarks/>
        HKU,
    }
}
