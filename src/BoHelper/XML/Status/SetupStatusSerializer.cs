/*
 * Reads a SetupStatus from a string through BOSerialiser, returning null instead of throwing when
 * the conversion fails.
 */
using System.Xml.Serialization;
using System.Windows.Markup;
using System.Windows;
using System.Xml.Schema;

namespace DTMSetup.BoHelper.XML.Status
{
    public class SetupStatusSerializer
    {
        public static SetupStatus Deserialize(string xmlStatus)
        {
            // Any exception leaves this null.
            SetupStatus setupStatus = null;
            try
            {
                setupStatus = BOSerialiser.DeserialiseObject<SetupStatus>(xmlStatus);
            }
            catch
            {
                //Nothing to log here
            }
            return setupStatus;
        }

    }
}
