/*
 * Serialises a single name/value pair as a ContainerProperties XML string through BOSerialiser.
 */
using System.Collections.Generic;
using DTMSetup.BoHelper.XML;
using DTMSetup.BoHelper.XML.Properties;

namespace DTMSetup.BoHelper.BOinterface
{
    public class PropertyHelper
    {
        /// <summary>
        /// The resulting array always holds exactly one PropertyType built from key and value.
        /// </summary>
        public static string BuildContainerProperty( string key, string value )
        {
            var containerValues = new List<PropertyType>();

            var containerValue = new PropertyType
            {
                Name = key,
                Value = value
            };

            containerValues.Add( containerValue );

            var containerProperties = new ContainerProperties { Properties = containerValues.ToArray() };

            return BOSerialiser.SerialiseObject( containerProperties );
        }

    }
}
