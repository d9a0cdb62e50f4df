/*
 * Converts a FeatureList to and from a string through BOSerialiser, catching every exception so
 * callers learn of failure only from the return value.
 */
namespace DTMSetup.BoHelper.XML.Features
{
    public class FeatureListSerializer
    {
        public static FeatureList Deserialize(string xmlFeatures)
        {
            // Stays null when deserialising throws, so a null result means the input could not be
            // read.
            FeatureList featureList = null;
            try
            {
                featureList = BOSerialiser.DeserialiseObject<FeatureList>(xmlFeatures);
            }
            catch
            {
                //Nothing to log here
            }
            return featureList;
        }

        public static string Serialize(FeatureList featureList)
        {
            string str = string.Empty;
            try
            {
                str = BOSerialiser.SerialiseObject<FeatureList>(featureList);
            }
            catch
            {
                //Nothing to log here
            }

            return str;
        }
    }
}
