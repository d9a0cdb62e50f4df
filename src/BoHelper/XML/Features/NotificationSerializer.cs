/*
 * Converts a Notification to and from a string through BOSerialiser; any exception is caught and
 * turned into a null or empty-string result.
 */
namespace DTMSetup.BoHelper.XML.Features
{
    public class NotificationSerializer
    {
        public static Notification Deserialize(string xmlNotification)
        {
            Notification notification = null;
            try
            {
                notification = BOSerialiser.DeserialiseObject<Notification>(xmlNotification);
            }
            catch
            {
                //Nothing to log here
            }
            return notification;
        }

        public static string Serialize(Notification notification)
        {
            // Returned unchanged if serialising throws, so callers should treat an empty string as
            // a failed conversion.
            string str = string.Empty;
            try
            {
                str = BOSerialiser.SerialiseObject<Notification>(notification);
            }
            catch
            {
                //Nothing to log here
            }

            return str;
        }
    }
}
