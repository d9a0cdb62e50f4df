/*
 * Reads and writes ContainerProperties through BOSerialiser, with each direction wrapped in a
 * catch-all so that neither method throws from the conversion itself.
 */
using System.Xml.Serialization;

namespace DTMSetup.BoHelper.XML.Properties
{
    public class PropertySerializer
    {
        public static ContainerProperties Deserialize(string xmlProperty)
        {
            // Null is the failure signal here: it is returned when deserialising throws.
            ContainerProperties containerProperties = null;
            try
            {
                containerProperties = BOSerialiser.DeserialiseObject<ContainerProperties>(xmlProperty);
            }
            catch
            {
                //Nothing to log here
            }
            return containerProperties;
        }

        public static string Serialize(ContainerProperties property)
        {
            // Kept as the result when serialising throws, so an empty string means the conversion
            // failed.
            string str = string.Empty;
            try
            {
                str = BOSerialiser.SerialiseObject<ContainerProperties>(property);
            }
            catch { 
                //Nothing to log here
            }

            return str;
        }
    }
}
