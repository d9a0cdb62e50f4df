namespace DTMSetup.BoHelper.XML.Status
{
    using System;
    
    /// <summary>
    /// Defines the Classification of Registry Key actions.
    /// </summary>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.zenbefen.biz/setup-tooling/types")]
    public enum RegistryKeyActionType {
        
        /// <remarks/>
        create,
        
        /// <remarks/>
        remove,
    }
}
