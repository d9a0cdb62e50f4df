namespace DTMSetup.BoHelper.XML.Status {
    using System;
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.zenbefen.biz/setup-tooling/types")]
    public enum RegistryValueActionType {
        
        /// <remarks/>
        write,
        
        /// <remarks/>
        remove,
        
        /// <remarks/>
        append,
        
        /// <remarks/>
        prepend,
    }
}
